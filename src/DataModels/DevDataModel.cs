/*
 * Holds one device row from the device search reply, plus the display state that the view models
 * add to it. The server fields are plain auto-properties, so changing one later does not refresh a
 * bound view. The display members keep private backing fields and go through ViewModelBase.Set,
 * which stores the value and raises PropertyChanged only when it differs from the old one, so
 * setting the same value twice notifies once.
 */
using GalaSoft.MvvmLight;

namespace IOTClient.DataModels
{
    /// <summary>
    /// One device row, as the server's device search returns it. The members the view models set
    /// after loading (check state, icon, button states, column widths) raise PropertyChanged.
    /// </summary>
    public class DevDataModel : ViewModelBase
    {
        public string sn { get; set; }
        public string name { get; set; }
        public string psk { get; set; }
        public string user { get; set; }
        public string sub_user { get; set; }
        public string groupId { get; set; }
        public string frpAddr { get; set; }
        public int online { get; set; }
        public int webPort { get; set; }
        public int noderedPort { get; set; }
        public int fuxaPort { get; set; }
        public int vpnPort { get; set; }
        public int sshPort { get; set; }

        /// <summary>
        /// Rows start unchecked, with every button flag off and both widths at 0, and stay that way
        /// until a view model sets them after loading.
        /// </summary>
        private bool _isChecked = false;
        private string _onlineImg = "";
        private bool _webBtn_enable = false;
        private bool _nodeRedBtn_enable = false;
        private bool _fuxaBtn_enable = false;
        private bool _vpnBtn_enable = false;
        private double _shareWidth = 0;
        private double _reshareWidth = 0;
        private string _unsub_user = "";

        public bool isChecked
        {
            get { return _isChecked; }
            set { Set(ref _isChecked, value); }
        }
        public string onlineImg
        {
            get { return _onlineImg; }
            set { Set(ref _onlineImg, value); }
        }
        public bool webBtn_enable
        {
            get { return _webBtn_enable; }
            set { Set(ref _webBtn_enable, value); }
        }
        public bool nodeRedBtn_enable
        {
            get { return _nodeRedBtn_enable; }
            set { Set(ref _nodeRedBtn_enable, value); }
        }
        public bool fuxaBtn_enable
        {
            get { return _fuxaBtn_enable; }
            set { Set(ref _fuxaBtn_enable, value); }
        }
        public bool vpnBtn_enable
        {
            get { return _vpnBtn_enable; }
            set { Set(ref _vpnBtn_enable, value); }
        }
        /// <summary>
        /// A width set here reaches the bound view through the same change notification as the
        /// flags above.
        /// </summary>
        public double shareWidth
        {
            get { return _shareWidth; }
            set { Set(ref _shareWidth, value); }
        }
        public double reshareWidth
        {
            get { return _reshareWidth; }
            set { Set(ref _reshareWidth, value); }
        }
        public string unsub_user
        {
            get { return _unsub_user; }
            set { Set(ref _unsub_user, value); }
        }
    }
}
