// Stands in for the platform's connector hub (filled by the hub issue).
namespace LanveVel.Platform
{
    public partial class PlatformServer
    {
        private void Hub(Call call, string action) { call.Reply(404, new { Message = "Not found" }); }
    }
}
