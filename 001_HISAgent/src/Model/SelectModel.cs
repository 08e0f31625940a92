/*
 * Label and value pair, one option of a selection list.
 */
namespace HisAgent.Model
{
    public class SelectModel
    {
        public string Label { get; set; }

        public string Value { get; set; }
    }
}
