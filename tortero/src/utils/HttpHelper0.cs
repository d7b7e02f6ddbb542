/*
 * HttpHelper0 here has no members beyond its empty constructor.
 */
namespace IxneRix.utils
{
    public class HttpHelper0
    {
        public HttpHelper0()
        {

        }
    }
}
