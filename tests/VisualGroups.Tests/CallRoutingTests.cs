// The call-routing endpoint ecrvg.aspx, over HTTP against the running site, as the PBX's call-routing script calls it.
using Xunit;

public class CallRoutingTests
{
    const string Rid = "9398517249";

    [Fact]
    public void health_check_answers_ok()
    {
        Assert.Contains("<body>OK</body>", Harness.Get("ecrvg.aspx?rid=" + Rid + "&function=6"));
    }
}
