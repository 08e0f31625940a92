/*
 * Loads the medications recorded for one admission number from the `/api/adr/query_medicine`
 * endpoint and shows them in a checkable list. Timestamps are turned into date strings as the rows
 * are built. On OK, the checked rows are handed to the subscriber of `PassValuesEvent` and the
 * window closes. The row model raises change notices for `IsChecked` so that bound checkboxes stay
 * in sync.
 */
using AduSkin.Controls.Metro;
using HisAgent.Utility;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using HisAgent.Server;
using System.Collections.ObjectModel;

namespace HisAgent.Views.Report
{
    /// <summary>
    /// MedicineSearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MedicineSearchWindow : DMSkinSimpleWindow
    {
        /// <summary>
        /// Set from the constructor argument, but the query below reads the parameter directly.
        /// </summary>
        private string admNo { get; set; }
        public delegate void PassValuesHandle(object sender, ChooseEventArgs e);
        public event PassValuesHandle PassValuesEvent;

        /// <summary>
        /// Bound as the `DataContext`, and its `SearchList` is filled once in the constructor.
        /// </summary>
        SearchWindowModel<MedSearchModel> _model = new SearchWindowModel<MedSearchModel>();


        public MedicineSearchWindow(string code)
	    {
            InitializeComponent();
            this.DataContext = this._model;
            this.admNo = code;

            // If the request returns null, `jarray` is null, so `jarray?.Count > 0` is false and
            // an empty list is shown.
            JArray jarray = ApiRequest.get($"/api/adr/query_medicine?admNo={code}", null)?.Value<JArray>("data");
            ObservableCollection<MedSearchModel> medList = new ObservableCollection<MedSearchModel>();
            if (jarray?.Count > 0)
            {
                foreach (var obj in jarray)
                {
                    MedSearchModel med = obj.ToObject<MedSearchModel>();
                    // The JSON `startTime` is a numeric timestamp that first deserializes as a
                    // string; when present, it is re-read as a long and replaced with a formatted
                    // date string.
                    if (med.startTime != null)
                    {
                        med.startTime = DateUtils.convertTimestampToDateString(obj.Value<long>("startTime"));
                    }
                    if (med.endTime != null)
                    {
                        med.endTime = DateUtils.convertTimestampToDateString(obj.Value<long>("endTime"));
                    }
                    medList.Add(med);
                }
            }
            // The collection is assigned only after it is fully built, so the binding sees one
            // complete replacement.
            this._model.SearchList = medList;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing, so the instance and its loaded rows remain, and no
            // selection is passed on.
            this.Hide();
        }

        private void TreatCodeGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
	    {

	    }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no rows at all, the window closes without raising the event.
            if (this._model.SearchList == null || this._model.SearchList.Count() <= 0)
            {
                this.Close();
                return;
            }
            ObservableCollection<MedSearchModel> chooseList = new ObservableCollection<MedSearchModel>();
            foreach (var item in this._model.SearchList)
            {
                if (item.IsChecked)
                {
                    chooseList.Add(item);
                }
            }
            // If rows exist but none is checked, a prompt is shown and the window stays open for
            // another try.
            if (chooseList.Count() <= 0)
            {
                AduMessageBox.Show("请先选择用药");
                return;
            }
            ChooseEventArgs arg = new ChooseEventArgs();
            arg.model = chooseList;
            // Subscribers receive only the checked rows, in their list order.
            PassValuesEvent(this, arg);
            this.Close();
        }
}
    /// <summary>
    /// The JSON row properties are matched by name when `ToObject` runs.
    /// </summary>
    public class MedSearchModel : INotifyPropertyChanged
    {
        public string admNo { get; set; }
        public string approvalCertificate { get; set; }
        public string batchNumber { get; set; }
        public string dosage { get; set; }
        public string dose { get; set; }
        public string doseUnit { get; set; }
        public string endTime { get; set; }
        public string freq { get; set; }
        public string generalName { get; set; }
        public string manufacturer { get; set; }
        public string medicineCode { get; set; }
        public string medicineName { get; set; }
        public string reason { get; set; }
        public string startTime { get; set; }
        public string usageName { get; set; }

        private bool _IsChecked { get; set; }

        /// <summary>
        /// The setter raises `PropertyChanged` on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsChecked
        {
            set
            {
                this._IsChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
            get { return this._IsChecked; }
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
