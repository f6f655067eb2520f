// Stand-in for HandyControl's GrowlInfo (the package is not served here): the members the app sets.
namespace HandyControl.Data
{
    public class GrowlInfo
    {
        public string Message { get; set; }

        public string CancelStr { get; set; }

        public int WaitTime { get; set; }

        public string Token { get; set; }
    }
}
