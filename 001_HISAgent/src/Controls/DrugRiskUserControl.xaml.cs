/*
 * Toggles a drug-problem detail line between a single line and wrapped text when its row is
 * clicked, and writes diagnostic output to the console.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HisAgent.Utility;

namespace HisAgent.Controls
{
    public partial class DrugRiskUserControl : UserControl
    {
        public DrugRiskUserControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The sender must be a Grid whose third child is a TextBlock; any other sender, or a Grid
        /// with fewer than three children, makes this throw.
        /// </summary>
        public void HandleClickDrugProblem(object sender, RoutedEventArgs e)
        {
            Grid panel = (sender as Grid);

            TextBlock detail = panel.Children[2] as TextBlock;
            var lines = TextUtils.GetLines(detail).ToList();
            System.Console.WriteLine(lines.Count);
            var data = panel.DataContext;
            // Any wrapping other than NoWrap, including WrapWithOverflow, switches to NoWrap.
            if (detail.TextWrapping == TextWrapping.NoWrap)
            {
                detail.TextWrapping = TextWrapping.Wrap;
            }else
            {
                detail.TextWrapping = TextWrapping.NoWrap;
            }

            System.Console.WriteLine("点击问题, {0}", panel.DataContext);
        }
    }
}
