namespace EvvaNia
{
    #region Namespaces

    using System.ServiceProcess;

    #endregion

    /// <summary>
    /// The program.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main.
        /// </summary>
        private static void Main()
        {
            // Blocks until the service stops; needs the Service Control Manager to start it.
            ServiceBase.Run(new Service1());
        }
    }
}
