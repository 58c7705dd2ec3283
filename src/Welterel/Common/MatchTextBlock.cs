using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Welterel.Common
{
    //文字中与 MatchText 相同的部分高亮显示
    public class MatchTextBlock : TextBlock
    {
        private string match_text = "";

        public string MatchText
        {
            get { return match_text; }
            set
            {
                match_text = value;
                string text = Text;
                Inlines.Clear();
                int start = 0;
                int at;
                while (value != "" && (at = text.IndexOf(value, start)) >= 0)
                {
                    Inlines.Add(new Run(text.Substring(start, at - start)));
                    Inlines.Add(new Run(value) { Foreground = Brushes.OrangeRed, FontWeight = System.Windows.FontWeights.Bold });
                    start = at + value.Length;
                }
                Inlines.Add(new Run(text.Substring(start)));
            }
        }
    }
}
