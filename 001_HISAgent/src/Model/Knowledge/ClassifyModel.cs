/*
 * Plain data record linking a classify code and name to a medicine id.
 */
namespace HisAgent.Model.Knowledge
{
    public class ClassifyModel
    {
        public int id { get; set; }
        public string classifyCode { get; set; }
        public string classifyName { get; set; }
        public int medicineId { get; set; }
        public bool isLast { get; set; }
    }
}
