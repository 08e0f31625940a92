/*
 * Shows the knowledge details for a medicine code in a simple skinned window through bindings to
 * MedicinePageModel. It makes the same knowledge_detail request that MedPage makes, but it builds
 * no rows and has no empty-state handling.
 */
using AduSkin.Controls.Metro;
using HisAgent.Model.Knowledge;
using HisAgent.Server;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;

namespace HisAgent.Views
{
    /// <summary>
    /// MedPointWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MedPointWindow : AduSkin.Controls.Metro.DMSkinSimpleWindow
    {
        private string code { get; set; }
        private MedicinePageModel _model = new MedicinePageModel();

        public MedPointWindow(string code)
        {
            InitializeComponent();
            this.code = code;
            this.DataContext = _model;
            _model.TagTitle = code;
            JObject content = ApiRequest.get("/api/medicine/knowledge_detail?medicineCode=" + code)
                .Value<JObject>("data");
            // This placeholder keeps Medicine non-null for the bindings when the response has no
            // data.
            _model.Medicine = new MedicineModel();// 空数据
            if (content != null)
            {
                _model.Medicine = content.ToObject<MedicineModel>();
            }
        }

        /// <summary>
        /// The close button just closes the window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
