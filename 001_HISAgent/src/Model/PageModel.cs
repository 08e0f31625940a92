/*
 * Paging envelope for list results: page numbers, sizes and totals, with the rows kept as untyped
 * JObject items so a reader takes each field by key.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace HisAgent.Model
{
    public class PageModel : INotifyPropertyChanged
    {
        public string firstPage { get; set; }

        public string lastPage { get; set; }

        public int limit { get; set; }

        public List<JObject> list { get; set; }

        public int nextPage { get; set; }

        public int page { get; set; }

        public int pageCount { get; set; }

        public int pageSize { get; set; }

        public int prevPage { get; set; }

        public int total { get; set; }

        public int totalPage { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; the null check makes it a no-op when nothing
        /// is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
