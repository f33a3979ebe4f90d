// Stands in for System.Web.HttpRuntime.WebObjectActivator (.NET 4.7.2), which Mono's System.Web does not have:
// the generated page classes (ASP.*_aspx) ask it for every control they build. It is null, as on .NET when the
// application registers no activator, so the controls are created with new. Internal: only this assembly's pages see it.
namespace System.Web
{
    internal static class HttpRuntime
    {
        /// <summary>
        /// Any provider assigned here would be asked for every control the generated pages build.
        /// </summary>
        public static IServiceProvider WebObjectActivator { get; set; }
    }
}
