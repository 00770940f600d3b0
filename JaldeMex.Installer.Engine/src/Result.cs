/*
 * Pairs a boolean outcome with an untyped output the caller must cast.
 */
namespace JaldeMex.Installer.Engine
{
    public class Result
    {
        public Result(bool response, object output)
        {
            Response = response;
            Output = output;
        }

        public bool Response { get; }

        public object Output { get; }
    }
}
