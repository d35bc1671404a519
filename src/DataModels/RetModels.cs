using System.Collections.Generic;

namespace IOTClient.DataModels
{
    /// <summary>
    /// Reply of the device search: total matches, rows on this page, and the rows.
    /// </summary>
    public class DevListRetModel
    {
        public int code { get; set; }
        public int total { get; set; }
        public int num { get; set; }
        public List<DevDataModel> data { get; set; } = new List<DevDataModel>();
    }

    public class AddGroupRet
    {
        public int code { get; set; }
        public string groupId { get; set; } = "";
    }

    public class ComRet
    {
        public int code { get; set; }
        public string err { get; set; } = "";
    }
}
