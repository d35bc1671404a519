using System.Collections.Generic;

namespace IOTClient.DataModels
{
    /// <summary>
    /// One device group. The default group is built locally and keeps id "".
    /// </summary>
    public class GroupItem
    {
        public string id { get; set; } = "";
        public string name { get; set; } = "";
        public string TitlePinyin { get; set; } = "";
        public int online { get; set; }
        public int total { get; set; }
    }

    /// <summary>
    /// Reply of the group search: the user's groups plus the default group's counts.
    /// </summary>
    public class GroupItemRetModel
    {
        public int num { get; set; }
        public int defgrp_online { get; set; }
        public int defgrp_total { get; set; }
        public List<GroupItem> data { get; set; } = new List<GroupItem>();
    }
}
