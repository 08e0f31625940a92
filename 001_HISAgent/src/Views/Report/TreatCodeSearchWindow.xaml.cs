/*
 * Dialog for finding a patient by name. Search_Click queries the patient endpoint with the typed
 * name and OpIp, converts each birth timestamp into a date string and binds the results through
 * TreatCodeSearchWindowModel. Selecting a row raises PassValuesEvent with that TreatCodeModel and
 * closes the window. The model notifies WPF from every setter, so replacing SearchList refreshes
 * the grid.
 */
using AduSkin.Controls.Metro;
using HisAgent.Server; 
using HisAgent.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows; 
using System.Windows.Controls;

namespace HisAgent.Views.Report
{
    /// <summary>
    /// DataContext for the window; each setter raises PropertyChanged with its own property name.
    /// </summary>
    public class TreatCodeSearchWindowModel : INotifyPropertyChanged
    {
        private int _curPage { get; set; } = 0;

        private int _totalPage { get; set; } = 0;
        /// <summary>
        /// Sent as the opIp query parameter until a binding changes it.
        /// </summary>
        private string _opIp { get; set; } = "IP";
        private string _name { get; set; } = "";
        private IEnumerable<TreatCodeModel> _searchList { get; set; }
        public IEnumerable<TreatCodeModel> SearchList
        {
            get { return _searchList; }
            set
            {
                _searchList = value;
                OnPropertyChanged("SearchList");
            }
        }
        public int CurPage
        {
            get { return _curPage; }
            set
            {
                _curPage = value;
                OnPropertyChanged("CurPage");

            }
        }
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                _totalPage = value;
                OnPropertyChanged("TotalPage");

            }
        }
        public string OpIp
        {
            get { return _opIp; }
            set
            {
                _opIp = value;
                OnPropertyChanged("OpIp");

            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // The handler is copied into a local first, so a subscriber removed after the null
            // check cannot cause a call on null.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The names match the JSON keys of each patient item; Search_Click rewrites birth into a
    /// display string.
    /// </summary>
    public class TreatCodeModel
    {

        public string name { get; set; }
        public string admNo { get; set; }
        public string birth { get; set; }
        public string age { get; set; }
        public string ageUnit { get; set; }
        public string patientId { get; set; }
        public int sex { get; set; }
        public string deptName { get; set; }
        public string reporterSign { get; set; }

    }
    /// <summary>
    /// TreatCodeSearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TreatCodeSearchWindow : DMSkinSimpleWindow
    {
        public delegate void PassValuesHandle(object sender, PassValuesEventArgs e);

        public event PassValuesHandle PassValuesEvent;
        private TreatCodeSearchWindowModel _model = new TreatCodeSearchWindowModel();
        public TreatCodeSearchWindow()
        {
            InitializeComponent();
            DataContext = _model;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            string s = _model.Name;
            // opIp goes into the query as it stands, while the name is escaped.
            string opIp = _model.OpIp;
            // An empty name shows a prompt and skips the request; Name starts as "".
            if (s == "")
            {
                AduMessageBox.Show("请输入患者名称", "提示");
                return;
            }
            JArray data = ApiRequest.get("/api/adr/query_patient?" +
                "name=" + Uri.EscapeDataString(s) +
                "&opIp=" + opIp, null, true)?.Value<JArray>("data");

            var collection = new ObservableCollection<TreatCodeModel>();
            // A null response or missing data array gives an empty grid instead of leaving stale
            // rows.
            if (data == null)
            {
                _model.SearchList = collection;
                return;
            }

            foreach (var info in data)
            {
                var model = info.ToObject<TreatCodeModel>();

                // birth arrives as milliseconds since the epoch and replaces what ToObject put in
                // the string field; 946684800000 becomes "2000-01-01" on a machine at UTC+8, where
                // that instant is 08:00 local time.
                long time = info.Value<long>("birth");
                model.birth = DateUtils.convertTimestampToDateString(time);
                collection.Add(model);
            }
            _model.SearchList = collection;
        }

        private void TreatCodeGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // PassValuesEvent is invoked directly, so the opener must subscribe before a row is
            // picked.
            var data = (sender as AduDataGrid).SelectedItem as TreatCodeModel;
            PassValuesEventArgs args = new PassValuesEventArgs();
            args.model = data;
            PassValuesEvent.Invoke(this, args);
            base.Close();
        }

        /// <summary>
        /// True only when pages exist, TxtBox holds text and goPage is within 1..TotalPage; from
        /// CurPage 1, going back asks for 0 and gets false.
        /// </summary>
        private bool canGoPage(int goPage)
        {
            var str = TxtBox.Text;
            if (_model.TotalPage <= 0)
                return false;
            if (str == null || str.Length <= 0)
                return false;
            if (goPage <= 0)
                return false;
            if (goPage > _model.TotalPage)
                return false;
            return true;
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            canGoPage(_model.CurPage + 1);
        }

        private void preBtn_Click(object sender, RoutedEventArgs e)
        {
            canGoPage(_model.CurPage - 1);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
           
        }
    }

    /// <summary>
    /// Carries the chosen patient to PassValuesEvent subscribers.
    /// </summary>
    public class PassValuesEventArgs : EventArgs
    {
        public TreatCodeModel model { get; set; }
    }
}
