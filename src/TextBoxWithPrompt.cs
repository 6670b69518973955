/*
 * Extends TextBox to show a prompt string, in its own font style and alignment, whenever the box
 * holds no real text. A single flag marks prompt mode, and the IsUsingPrompt setter swaps style
 * and alignment to match it. Focus events swap the prompt out and back in. MyText reads and writes
 * the real text, while Text may hold the prompt.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoNo
{
    public class TextBoxWithPrompt : TextBox
    {
        private string _textPrompt;

        /// <summary>
        /// True while Text holds the prompt rather than user input. It is set through IsUsingPrompt
        /// so that the style follows.
        /// </summary>
        private bool _isUsingPrompt;

        private TextAlignment _normalTextAlignment = TextAlignment.Left;

        private FontStyle _normalFontStyle = FontStyles.Normal;

        private FontStyle _promptFontStyle = FontStyles.Italic;

        private TextAlignment _promptTextAlignment;

        private bool IsUsingPrompt
        {
            get
            {
                return this._isUsingPrompt;
            }

            set
            {
                this._isUsingPrompt = value;
                if (this._isUsingPrompt)
                {
                    this.FontStyle = this.PromptFontStyle;
                    this.TextAlignment = this.PromptTextAlignment;
                }
                else
                {
                    this.FontStyle = this.NormalFontStyle;
                    this.TextAlignment = this.NormalTextAlignment;
                }
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Entering the box wipes the prompt so the user starts from empty; user text is left
            // as it is.
            if (this.IsUsingPrompt)
            {
                this.IsUsingPrompt = false;
                this.Text = string.Empty;
            }

            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Blank or whitespace-only text returns the box to prompt mode. So does text whose
            // trimmed form equals the prompt, which means user input matching the prompt is then
            // treated as the prompt.
            if (this.Text.Trim().Length == 0 || this.Text.Trim() == TextPrompt)
            {
                this.IsUsingPrompt = true;
                this.Text = TextPrompt;
            }

            base.OnLostFocus(e);
        }

        /// <summary>
        /// Gets or sets the string that the TextBox dislays when empty.
        /// </summary>
        public string TextPrompt
        {
            get
            {
                return this._textPrompt;
            }

            set
            {
                // Only an empty box, or one showing the old prompt, shows the new one; an empty
                // prompt turns prompt mode off and clears the old prompt.
                if (this.IsUsingPrompt || this.Text.Trim().Length == 0)
                {
                    this.IsUsingPrompt = (value.Length > 0);
                    this.Text = value;
                }

                this._textPrompt = value;
            }
        }

        /// <summary>
        /// Use this to access the "true" text of the TextBox. 
        /// Accessing Text, which inherits from TextBox, will return the _textPrompt string   
        /// </summary>
        public string MyText
        {
            get
            {
                // Whitespace-only text also reads as empty, so callers get either non-blank real
                // text or an empty string.
                if (this.IsUsingPrompt || this.Text.Trim().Length == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return this.Text;
                }
            }

            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                // Prompt mode ends only for non-blank text that differs from the prompt; setting
                // the prompt text itself keeps prompt mode and its style.
                if (this.IsUsingPrompt && value.Trim().Length > 0 && value != TextPrompt)
                {
                    this.IsUsingPrompt = false;
                }

                // Empty input brings back the prompt only when a prompt is set.
                if (value.Trim().Length == 0 && !string.IsNullOrEmpty(this._textPrompt))
                {
                    this.IsUsingPrompt = true;
                    this.Text = TextPrompt;
                }
                else
                {
                    // Value can be blank here when no prompt is set; it is written unchanged,
                    // spaces included.
                    this.Text = value;
                }
            }
        }

        public TextAlignment NormalTextAlignment
        {
            get
            {
                return this._normalTextAlignment;
            }

            set
            {
                this._normalTextAlignment = value;
                // Each style setter stores the value but applies it at once only when the box is
                // in the matching mode. Otherwise IsUsingPrompt applies it on the next switch.
                if (!this._isUsingPrompt)
                {
                    this.TextAlignment = value;
                }
            }
        }

        public TextAlignment PromptTextAlignment
        {
            get
            {
                return this._promptTextAlignment;
            }

            set
            {
                this._promptTextAlignment = value;
                if (this._isUsingPrompt)
                {
                    this.TextAlignment = value;
                }
            }
        }

        public FontStyle NormalFontStyle
        {
            get
            {
                return this._normalFontStyle;
            }

            set
            {
                this._normalFontStyle = value;
                if (!this._isUsingPrompt)
                {
                    this.FontStyle = value;
                }
            }
        }

        public FontStyle PromptFontStyle
        {
            get
            {
                return this._promptFontStyle;
            }

            set
            {
                this._promptFontStyle = value;
                if (this._isUsingPrompt)
                {
                    this.FontStyle = value;
                }
            }
        }
    }
}
