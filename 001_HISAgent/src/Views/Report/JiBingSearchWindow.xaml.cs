/*
 * Dialog listing the ICD-10 query results for one admission number. The constructor stores the
 * number and loads the list at once, and choosing a row raises PassValuesEvent with that
 * JiBingModel and closes the window. The paging buttons first ask canGoPage whether the target
 * page lies within TotalPage, and only then run another query.
 */
using AduSkin.Controls.Metro;
using HisAgent.Server; 
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Windows; 
using System.Windows.Controls;

namespace HisAgent.Views.Report
{
    /// <summary>
    /// JiBingSearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class JiBingSearchWindow : DMSkinSimpleWindow
    {
        // 自定义事件

        public delegate void PassValuesHandle(object sender, ChooseEventArgs e);

        /// <summary>
        /// Set in the constructor; every query sends this value as admNo.
        /// </summary>
        private string admNo { get; set; }

        public event PassValuesHandle PassValuesEvent;

        private SearchWindowModel<JiBingModel> _model = new SearchWindowModel<JiBingModel>();

        public JiBingSearchWindow(string code)
        {
            InitializeComponent();
            admNo = code;
            DataContext = _model;
            // Loading in the constructor fills the grid before the window is shown.
            search(0);
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            search(1);

        }

        private void search(int curPage)
        {
            // A null response or missing data array falls back to an empty JArray, so the grid is
            // cleared rather than left with old rows.
            var data = ApiRequest.get("/api/adr/query_icd10?admNo=" + this.admNo, null, true)
                ?.Value<JArray>("data") ?? new JArray();
            var collection = new ObservableCollection<JiBingModel>();

            foreach (var info in data)
            {
                var model = info.ToObject<JiBingModel>();
                collection.Add(model);
            }
            _model.SearchList = collection;
        }
        private void TreatCodeGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // PassValuesEvent is invoked directly, so a subscriber must be attached before any row
            // is chosen.
            var data = (sender as AduDataGrid).SelectedItem as JiBingModel;
            ChooseEventArgs args = new ChooseEventArgs();
            args.model = data;
            PassValuesEvent.Invoke(this, args);
            this.Close();
        }

        /// <summary>
        /// With TotalPage 0 every target is refused; otherwise only pages 1..TotalPage pass.
        /// </summary>
        private bool canGoPage(int goPage)
        {
            if (_model.TotalPage <= 0)
                return false;
            if (goPage <= 0)
                return false;
            if (goPage > _model.TotalPage)
                return false;
            return true;
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!canGoPage(_model.CurPage + 1))
                return;
            search(_model.CurPage + 1);
        }

        private void preBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!canGoPage(_model.CurPage - 1))
                return;
            search(_model.CurPage - 1);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps this window instance and its event subscribers alive so it can be shown
            // again, unlike choosing a row, which closes it.
            this.Hide();
        }
    }

    /// <summary>
    /// The property names mirror the keys of each data item read by ToObject.
    /// </summary>
    public class JiBingModel
    {
        public string name { get; set; }
        public string code { get; set; }
        public int id { get; set; }
        public string admNo { get; set; }

    }
}
