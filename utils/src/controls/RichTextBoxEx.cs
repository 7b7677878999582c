/*
 * Read-only rich text box that turns the ERROR code text into a hover link. On mouse moves,
 * GetError looks up the word under the pointer; a match is styled and gets a hand cursor. A click
 * while the hand cursor is set opens a warning MessageForm. Both styling methods cast Owner to
 * ConnectionErrorForm and move focus to its OK button, so Owner must be that form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using System.Data;
using utils.helpers;

namespace utils.controls
{
    public class RichTextBoxEx : RichTextBox
    {
        //Private fields
        private Control owner=null;
        private IContainer components = new Container();
        /// <summary>
        /// Code text that is styled as a link and matched by GetError.
        /// </summary>
        private const string ERROR="10060";
        private ToolTip toolTip;
			

		public RichTextBoxEx():base()
		{	
            toolTip = new ToolTip(components);
            toolTip.InitialDelay = 300;
            toolTip.ReshowDelay = 0;
            toolTip.SetToolTip(this, "");			
		}        
        protected override void Dispose(bool disposing)
        {
            if(disposing)
                components.Dispose();
            base.Dispose(disposing);
        }
        #region protected override void OnMouseMove(MouseEventArgs e)
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            //определяем существует ли по данной позиции хотя бы одна ошибка
            int[] errors=GetError(GetCharIndexFromPosition(new Point(e.X, e.Y)));
            if(errors.Length>0) //если существует ошибка тогда меняем курсор мыши
            { 
                ChangeLinkCollor(errors[0]);           
            } 
            else //если ошибки нет то меняем курсор на обычный
            {
                ResetLinkCollor();
            }            
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave (e);
            ResetLinkCollor();
        }
        #endregion
        #region protected override void OnMouseUp(MouseEventArgs e)
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp (e);                        
            // The hand cursor is set only by ChangeLinkCollor, so it shows the click landed on the
            // error code.
            if(this.Cursor == Cursors.Hand) 
                MessageForm.Show(Owner as Form, //передаем родительское окно
                    ConfigurationManager.GetString("ERROR_10060"), 
                    ConfigurationManager.GetString("CONNECTION_ERROR_CAPTION"), TypeIcon.WARNING); 
            else ResetLinkCollor();            
        }
        #endregion
        #region private int[] GetError(int index)
        /// <summary>
        /// Returns the start and end index of the ERROR text under index, or an empty array. It
        /// walks back from index to the nearest space, then takes the text up to the next comma or
        /// period, or to the end of the text. It trims that text and compares it with ERROR. For
        /// example, with Text "Code " + ERROR + ", x", index 7 finds the space at 4 and the comma
        /// at 10, extracts 5..9 and returns {5, 9}.
        /// </summary>
        private int[] GetError(int index)
        {
            if(Text==null || Text==string.Empty) return new int[]{};
            int beginIndex=-1; int endIndex=-1;             
            for (int i=index; i>=0; i--)
            {                    
                if((beginIndex=Text.IndexOf(" ", i, 1))!=-1)
                {
                    endIndex=Text.IndexOfAny(new char[]{',', '.'}  , beginIndex, Text.Length-beginIndex);
                    break;
                }                
            }            
            if(beginIndex!=-1)
            {
                string result=Text.Substring(beginIndex+1, endIndex==-1 ? Text.Length-1-beginIndex:endIndex-1-beginIndex).Trim();
                if(ERROR.Equals(result))
                {
                    return new int[]{beginIndex+1, endIndex==-1 ? Text.Length : endIndex-1};
                }
            }
            return new int[]{};
        }
        #endregion
        private void ChangeLinkCollor(int sIndex)
        {     
            // Only the start index from GetError is used; the selection length is always the
            // length of ERROR.
            this.Select(sIndex, ERROR.Length);
            this.SelectionColor=SystemColors.HotTrack;
            this.SelectionFont=new Font(Font.FontFamily,  Font.Size, FontStyle.Underline);            
            Cursor=Cursors.Hand;
            // Collapsing the selection and hiding the caret leave only the styling visible.
            this.Select(sIndex,0);
            Win32API.HideCaretHelper(this.Handle);
            ((ConnectionErrorForm)Owner).Control.Focus();
        }
        #region public void ResetLinkCollor()
        public void ResetLinkCollor()
        {
            // Only the first occurrence is restyled.
            int sIndex=Text.IndexOf(ERROR);
            if(sIndex!=-1)
            {
                this.Select(sIndex, ERROR.Length);
                this.SelectionColor=Color.Blue;
                this.SelectionFont=new Font(Font.FontFamily,  Font.Size, FontStyle.Underline);            
                Cursor=Cursors.Default;
                this.Select(sIndex,0);
                Win32API.HideCaretHelper(this.Handle);
            }
            ((ConnectionErrorForm)Owner).Control.Focus();
        }
        #endregion
        public Control Owner { get{ return owner; } set{ if(owner!=value) owner=value;} }
    }
}
