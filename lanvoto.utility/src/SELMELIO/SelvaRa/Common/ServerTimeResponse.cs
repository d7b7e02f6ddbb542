/*
 * Server time reply: an integer result code plus a data object holding a numeric timestamp and a
 * time string.
 */
namespace SELMELIO.SelvaRa.Common
{
    public  class ServerTimeResponse
    {
        public int _APP_RESULT_OPT_CODE { get; set; }

        public ServerTimeResponseData data { get; set; }


    }


  public  class ServerTimeResponseData
    {

      public long timeStamp { get; set; }


      public string timeString { get; set; }
    }


}
