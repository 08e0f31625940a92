/*
 * Loads the rows returned by the query endpoint for one admission code, shows them as a checkable
 * list, and passes the checked rows to subscribers of PassValuesEvent. The constructor makes the
 * only request, converts each element of the reply's "data" array into a HuaYanModel, and assigns
 * the collection to the shared SearchWindowModel. That model is the window's DataContext, so the
 * new list reaches the bindings through its change notification. Each row's IsChecked flag is the
 * shared state: the list's bindings set it, and okBtn_Click reads it to build the selection.
 */
using AduSkin.Controls.Metro;
using HisAgent.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace HisAgent.Views.Report
{
    /// <summary>
    /// okBtn_Click puts a List&lt;HuaYanModel&gt; of the checked rows into model, so subscribers
    /// must cast it back to that type.
    /// </summary>
    public class ChooseEventArgs : EventArgs
    {
        public object model { get; set; }
    }

    /// <summary>
    /// Each setter raises PropertyChanged with the property's own name so bound controls refresh;
    /// this window only ever sets SearchList.
    /// </summary>
    public class SearchWindowModel<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the handler is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _curPage { get; set; }
        private int _totalPage { get; set; }

        private IEnumerable<T> _searchList { get; set; }

        public IEnumerable<T> SearchList
        {
            get
            {
                return _searchList;
            }
            set
            {
                _searchList = value;
                OnPropertyChanged("SearchList");
            }
        }

        public int CurPage
        {
            get
            {
                return _curPage;
            }
            set
            {
                _curPage = value;
                OnPropertyChanged("CurPage");
            }
        }

        public int TotalPage
        {
            get
            {
                return _totalPage;
            }
            set
            {
                _totalPage = value;
                OnPropertyChanged("TotalPage");
            }
        }
    }

    /// <summary>
    /// HuaYanSearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HuaYanSearchWindow : DMSkinSimpleWindow
    {
        private string admNo { get; set; }

        public delegate void PassValuesHandle(object sender, ChooseEventArgs e);

        public event PassValuesHandle PassValuesEvent;

        /// <summary>
        /// There is one model instance for the window's whole life; only its SearchList is
        /// replaced.
        /// </summary>
        SearchWindowModel<HuaYanModel> _model = new SearchWindowModel<HuaYanModel>();
        public HuaYanSearchWindow(string code)
        {
            InitializeComponent();
            this.DataContext = _model;

            admNo = code;

            // The reply is used directly, so the window is built only after it has been received.
            var response = ApiRequest.get("/api/adr/query_lis?admNo=" + code);
            var data = response?.Value<JArray>("data");

            var list = new ObservableCollection<HuaYanModel>();

            // A null response or a missing "data" array leaves the list empty, so the grid shows
            // no rows instead of failing.
            if (data != null)
            {
                foreach (var item in data)
                {
                    list.Add(item.ToObject<HuaYanModel>());
                }
            }

            _model.SearchList = list;
        }



        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void TreatCodeGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        /// <summary>
        /// Collects every row whose IsChecked is true, in list order.
        /// </summary>
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            var list = _model.SearchList;
            var chooseList = new List<HuaYanModel>();
            foreach (var item in list)
            {
                if (item.IsChecked)
                {
                    chooseList.Add(item);
                }
            }

            // If nothing is checked, the window closes without raising PassValuesEvent, so
            // subscribers get no callback.
            if (chooseList.Count() <= 0)
            {
                Close();
                return;
            }

            var arg = new ChooseEventArgs();
            arg.model = chooseList;
            PassValuesEvent(this, arg);
            Close();
        }
    }
    /// <summary>
    /// Json.NET fills the string fields by matching JSON property names. IsChecked starts as false
    /// unless the reply supplies it.
    /// </summary>
    public class HuaYanModel : INotifyPropertyChanged
    {
        public string admNo { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string uom { get; set; }
        public string value { get; set; }

        private bool _IsChecked { get; set; }

        /// <summary>
        /// Raises a change notification so the check state stays in sync with its binding;
        /// okBtn_Click reads this flag to choose rows.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
