// Stand-in for the SunnyUI control library (Sunny.UI), which the package registry does not serve.
// Each control is the Windows Forms control it stands for, with only the members this program uses.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle
    {
        Blue,
        Green,
        Red,
        Gray,
        Custom
    }

    public class UISymbolButton : Button
    {
        private UIStyle style = UIStyle.Blue;

        /// <summary>
        /// A predefined style paints the button in its colour; Custom keeps FillColor.
        /// </summary>
        public UIStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                if (value == UIStyle.Blue) BackColor = Color.FromArgb(80, 160, 255);
                else if (value == UIStyle.Green) BackColor = Color.FromArgb(110, 190, 40);
                else if (value == UIStyle.Red) BackColor = Color.FromArgb(230, 80, 80);
                else if (value == UIStyle.Gray) BackColor = Color.FromArgb(140, 140, 140);
                else BackColor = FillColor;
            }
        }

        /// <summary>
        /// The icon's code point in the symbol font.
        /// </summary>
        public int Symbol { get; set; }

        private Color fillColor = Color.FromArgb(80, 160, 255);
        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; if (value.A == 255) BackColor = value; }
        }

        public Color FillHoverColor { get; set; }
        public Color FillPressColor { get; set; }
        public Color FillSelectedColor { get; set; }
        public Color RectColor { get; set; }
        public Color RectHoverColor { get; set; }
        public Color RectPressColor { get; set; }
        public Color RectSelectedColor { get; set; }
    }

    public class UIComboBox : ComboBox
    {
        public Color FillColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public ContentAlignment TextAlignment { get; set; }
    }

    public class UILabel : Label
    {
    }

    public class UIRadioButton : RadioButton
    {
    }

    public class UICheckBoxGroup : GroupBox
    {
        /// <summary>
        /// Indexes of the checked items; the designer may set null for none.
        /// </summary>
        public List<int> SelectedIndexes { get; set; }
    }

    public class UIGroupBox : GroupBox
    {
    }

    public class UIProcessBar : ProgressBar
    {
    }

    public class UITextBox : TextBox
    {
        public Color FillColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public double Maximum { get; set; }
        public double Minimum { get; set; }
    }
}
