/*
 * Shows one medicine's knowledge details as a list of label/value rows bound to PanelWrapper. The
 * data comes either from a MedicineModel the caller already has or from the knowledge_detail
 * endpoint, looked up by medicine code. Both constructors set the shared MedicinePageModel as
 * DataContext before filling in Medicine, and then call BuildMedMetas. BuildMedMetas turns each
 * non-empty field into a row in a fixed order, and it also writes keyPoints straight into the
 * note1 and note2 text blocks. When a fetch returns no data, the page keeps an empty model and
 * shows NullDataBox.
 */
using HisAgent.Model.Knowledge;
using HisAgent.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HisAgent.Views
{
    /// <summary>
    /// MedPage.xaml 的交互逻辑
    /// </summary>
    public partial class MedPage : Page
    {
        private string code { get; set; }
        /// <summary>
        /// The XAML bindings see this one instance through DataContext, so later changes to
        /// Medicine or TagTitle go through it.
        /// </summary>
        private MedicinePageModel _model = new MedicinePageModel();

        /// <summary>
        /// No request is made here, and TagTitle stays unset, unlike in the code-based constructor.
        /// </summary>
        public MedPage(MedicineModel med)
        {
            InitializeComponent();
            DataContext = _model;
            _model.Medicine = med;
            List<MedMeta> metas = BuildMedMetas(_model);
            PanelWrapper.ItemsSource = metas;
        }

        /// <summary>
        /// The request runs inside the constructor and its result is used at once, so the rows and
        /// notes are filled in before the constructor returns.
        /// </summary>
        public MedPage(string code)
        {
            InitializeComponent();
            this.code = code;
            DataContext = _model;
            _model.TagTitle = code;
            // The code is appended to the query string unchanged, and Value<JObject>("data")
            // yields null when the response has no data property, which drives the branch below.
            JObject content = ApiRequest.get("/api/medicine/knowledge_detail?medicineCode=" + code)
                .Value<JObject>("data");
            // This placeholder keeps Medicine non-null for the bindings even when the fetch
            // returns nothing.
            _model.Medicine = new MedicineModel();// 空数据
            if (content != null)
            {
                _model.Medicine = content.ToObject<MedicineModel>();
                List<MedMeta> metas = BuildMedMetas(_model);
                PanelWrapper.ItemsSource = metas;
            }
            else
            {
                // PanelWrapper.ItemsSource is never assigned on this path, so the list stays empty
                // and only the empty-state box appears.
                NullDataBox.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// The parameter hides the field of the same name, and callers pass the field. A null model
        /// or a null Medicine gives an empty list. Every other field adds a row only when it is
        /// neither null nor "", and rows come out in the order of the checks below.
        /// </summary>
        private List<MedMeta> BuildMedMetas(MedicinePageModel _model)
        {
            List<MedMeta> metas = new List<MedMeta>();
            if (_model == null || _model.Medicine == null)
            {
                return metas;
            }
            MedicineModel med = _model.Medicine;
            if (med.name != null && med.name != "")
            {
                metas.Add(new MedMeta("药品名称", med.name));
            }
            if (med.spell != null && med.spell != "")
            {
                metas.Add(new MedMeta("拼音码", med.spell));
            }
            if (med.generalName != null && med.generalName != "")
            {
                metas.Add(new MedMeta("通用名称", med.generalName));
            }
            if (med.manufacturer != null && med.manufacturer != "")
            {
                metas.Add(new MedMeta("生产企业", med.manufacturer));
            }
            if (med.ingredient != null && med.ingredient != "")
            {
                metas.Add(new MedMeta("成分", med.ingredient));
            }
            if (med.specification != null && med.specification != "")
            {
                metas.Add(new MedMeta("规格", med.specification));
            }
            if (med.shape != null && med.shape != "")
            {
                metas.Add(new MedMeta("性状", med.shape));
            }
            if (med.molecularFormula != null && med.molecularFormula != "")
            {
                metas.Add(new MedMeta("分子式", med.molecularFormula));
            }
            if (med.indications != null && med.indications != "")
            {
                // Only the exact value WESTERN_MEDICINE gets the first label; any other
                // medicineType, null included, gets the second label for the same text.
                if (med.medicineType == "WESTERN_MEDICINE")
                {
                    metas.Add(new MedMeta("适应症", med.indications));
                }
                else
                {
                    metas.Add(new MedMeta("功能与主治", med.indications));
                }
            }
            if (med.taboo != null && med.taboo != "")
            {
                metas.Add(new MedMeta("禁忌", med.taboo));
            }
            if (med.interreaction != null && med.interreaction != "")
            {
                metas.Add(new MedMeta("相互作用", med.interreaction));
            }
            if (med.adr != null && med.adr != "")
            {
                metas.Add(new MedMeta("不良反应", med.adr));
            }
            if (med.usageDosage != null && med.usageDosage != "")
            {
                metas.Add(new MedMeta("用法与用量", med.usageDosage));
            }
            if (med.pharmacology != null && med.pharmacology != "")
            {
                metas.Add(new MedMeta("药理毒理", med.pharmacology));
            }
            if (med.notes != null && med.notes != "")
            {
                metas.Add(new MedMeta("注意事项", med.notes));
            }
            if (med.gravidaUsage != null && med.gravidaUsage != "")
            {
                metas.Add(new MedMeta("孕妇用药", med.gravidaUsage));
            }
            if (med.childUsage != null && med.childUsage != "")
            {
                metas.Add(new MedMeta("儿童用药", med.childUsage));
            }
            if (med.oldUsage != null && med.oldUsage != "")
            {
                metas.Add(new MedMeta("老年人用药", med.oldUsage));
            }
            // keyPoints never becomes a row; it fills the note text blocks instead, so this method
            // changes the page's controls as well as building the list.
            if (med.keyPoints != null && med.keyPoints != "")
            {
                if (med.keyPoints.Contains("$#$"))
                {
                    // StringSplitOptions.None keeps empty parts. "A$#$B" gives ["A","B"], which
                    // puts A in red in note1 and B in note2. "$#$B" gives ["","B"], which
                    // collapses note1 and still shows B. For "A$#$B$#$C", only the first two parts
                    // are shown.
                    string[] texts = med.keyPoints.Split(new string[] { "$#$" }, StringSplitOptions.None);
                    if (texts[0] != "")
                    {
                        note1.Foreground = Brushes.Red;
                        note1.Text = texts[0];
                        note1.Margin = new Thickness(10, 5, 0, 0);
                    }
                    else
                    {
                        note1.Visibility = Visibility.Collapsed;
                    }
                    if (texts.Count() > 1)
                    {
                        note2.Foreground = Brushes.Black;
                        note2.Text = texts[1];
                        note2.Margin = new Thickness(10, 0, 0, 14);
                    }
                }
                else
                {
                    // Without a separator, the whole text goes to note1 with the bottom margin of
                    // 14 that note2 gets in the split case, and its foreground is left as it is.
                    note1.Text = med.keyPoints;
                    note1.Margin = new Thickness(10, 5, 0, 14);
                }
            }
            return metas;
        }
    }
}
