/*
 * Outcome of a script run: string status code, message and result payload.
 */
namespace LanveVel.Scripting.Engine.Contracts
{
    public class Response
    {
        public string StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public ResponseResult Result { get; set; }

    }
}
