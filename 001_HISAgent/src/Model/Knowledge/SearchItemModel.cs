/*
 * One search result: a type string, a display label and an id.
 */
using System.Windows;

namespace HisAgent.Model.Knowledge
{
    public class SearchItemModel
    {
        public string Type { get; set; }
        public string Label { get; set; }

        public int Id { get; set; }
    }

}
