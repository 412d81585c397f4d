/*
 * Email and language of the user behind a script request.
 */
namespace LanveVel.Scripting.Engine.Contracts
{
    public class RequestUserData
    {
        public string Email { get; set; }

        public string Language { get; set; }
    }
}
