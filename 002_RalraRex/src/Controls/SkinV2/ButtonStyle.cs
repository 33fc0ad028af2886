using System.Drawing;

namespace RalraRex.Controls.SkinV2
{
    /// <summary>
    /// The colours a Button paints with. An empty text colour means the button's ForeColor.
    /// </summary>
    public class ButtonStyle
    {
        internal readonly Color top, bottom, border, separator, highlight, text, textShadow;

        public ButtonStyle()
            : this(Color.FromArgb(250, 250, 250), Color.FromArgb(214, 214, 214), Color.FromArgb(160, 160, 160), Color.FromArgb(180, 180, 180), Color.White, Color.Empty, Color.FromArgb(120, 255, 255, 255))
        {
        }

        /// <param name="top">gradient top</param>
        /// <param name="bottom">gradient bottom</param>
        /// <param name="border">outline</param>
        /// <param name="separator">line between icon and text</param>
        /// <param name="highlight">inner top edge, separator shine and hover glow</param>
        /// <param name="text">caption</param>
        /// <param name="textShadow">caption shadow, drawn one pixel lower</param>
        public ButtonStyle(Color top, Color bottom, Color border, Color separator, Color highlight, Color text, Color textShadow)
        {
            this.top = top;
            this.bottom = bottom;
            this.border = border;
            this.separator = separator;
            this.highlight = highlight;
            this.text = text;
            this.textShadow = textShadow;
        }
    }

    public static class ButtonStyleFactory
    {
        public enum ButtonStyles
        {
            Unknown,
            Default,
            Regular,
            GREEN,
            StandardGreen,
            startBackuSkin,
            DarkOrange,
            SKINNED_BUY_NOW,
            ten,
            nine,
            BLUE_BG_WHITE_TXT_NO_ICON
        }

        /// <summary>
        /// Unknown, Default and Regular give the plain grey style.
        /// </summary>
        public static ButtonStyle getButtonStyle(ButtonStyles style)
        {
            switch (style)
            {
                case ButtonStyles.GREEN:
                case ButtonStyles.StandardGreen:
                case ButtonStyles.startBackuSkin:
                    return new ButtonStyle(Color.FromArgb(120, 200, 80), Color.FromArgb(60, 150, 40), Color.FromArgb(45, 120, 30), Color.FromArgb(45, 120, 30), Color.FromArgb(120, 255, 255, 255), Color.White, Color.FromArgb(40, 100, 25));
                case ButtonStyles.DarkOrange:
                case ButtonStyles.SKINNED_BUY_NOW:
                case ButtonStyles.ten:
                    return new ButtonStyle(Color.FromArgb(250, 160, 60), Color.FromArgb(220, 100, 10), Color.FromArgb(180, 80, 0), Color.FromArgb(180, 80, 0), Color.FromArgb(120, 255, 255, 255), Color.White, Color.FromArgb(150, 60, 0));
                case ButtonStyles.nine:
                    return new ButtonStyle(Color.FromArgb(245, 250, 253), Color.FromArgb(200, 225, 240), Color.FromArgb(162, 197, 219), Color.FromArgb(162, 197, 219), Color.White, Color.FromArgb(79, 103, 121), Color.White);
                case ButtonStyles.BLUE_BG_WHITE_TXT_NO_ICON:
                    return new ButtonStyle(Color.FromArgb(67, 160, 208), Color.FromArgb(0, 83, 140), Color.FromArgb(0, 65, 101), Color.FromArgb(0, 0, 0, 0), Color.FromArgb(120, 255, 255, 255), Color.White, Color.FromArgb(0, 64, 91));
                default:
                    return new ButtonStyle();
            }
        }
    }
}
