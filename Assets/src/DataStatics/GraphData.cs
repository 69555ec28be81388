/*
 * One bar's numeric value as text, plus its label.
 */
namespace DataStatics
{
    public class GraphData
    {
        public string Value;
        public string Desc;

        public GraphData() { }
    }
}
