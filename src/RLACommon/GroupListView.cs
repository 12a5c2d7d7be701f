/*
 * A ListView that draws two columns itself. In the quota column, each character of the trimmed
 * cell text becomes a drawn minus sign, and a '+' gets an extra vertical stroke that turns it into
 * a plus. In the time-slot column, a cell whose text is exactly "X" shows a calendar icon, in
 * white when the row is selected and focused. Every other cell and every header uses default
 * drawing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RLACommon
{
    public class GroupListView : ListView
    {
        /// <summary>
        /// Zero-based column positions compared with e.ColumnIndex; they can be changed after
        /// construction and are read on each draw.
        /// </summary>
        public int QuotaColumnIndex { get; set; } = 6;
        public int TimeSlotIndex { get; set; } = 3;

        public GroupListView()
        {
            this.OwnerDraw = true;
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == QuotaColumnIndex)
            {
                // The highlight is drawn only when the item is selected and its state has both the
                // Focused and Selected flags; otherwise the plain background is drawn.
                if (e.Item.Selected && e.ItemState.HasFlag(ListViewItemStates.Focused) && e.ItemState.HasFlag(ListViewItemStates.Selected))
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                else
                    e.DrawBackground();

                string subitemText = e.SubItem.Text;
                if (!string.IsNullOrWhiteSpace(subitemText))
                {
                    // The glyph size d is the row height minus 11, the first glyph is inset by
                    // d/2, and y is the vertical middle. Example: height 21 gives d = 10, a 5 px
                    // inset, and a 15 px step per character.
                    int x = e.Bounds.X + (e.Bounds.Height - 11) / 2;
                    int d = e.Bounds.Height - 11;
                    int y = e.Bounds.Y + e.Bounds.Height / 2;
                    subitemText = subitemText.Trim();
                    char[] characters = subitemText.ToCharArray();
                    foreach (char ch in characters)
                    {
                        // Every character draws the horizontal bar, so any character other than
                        // '+' appears as a minus.
                        e.Graphics.DrawLine(SystemPens.WindowText, x, y, x + d, y);
                        if (ch == '+')
                            e.Graphics.DrawLine(SystemPens.WindowText, x + d / 2, y - d / 2, x + d / 2, y + d / 2);

                        // Advancing by d + d/2 leaves a gap of half a glyph between symbols.
                        x += d + d / 2;
                    }
                }
            }
            else if (e.ColumnIndex == TimeSlotIndex && e.SubItem.Text == "X")
            {
                if (e.Item.Selected && e.ItemState.HasFlag(ListViewItemStates.Selected) && e.ItemState.HasFlag(ListViewItemStates.Focused))
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                else
                    e.DrawBackground();

                // Shrinks the longer side to match the shorter one and centres it, so the icon
                // stays square. Example: 40×16 becomes 16×16, shifted 12 px right.
                var bounds = e.Bounds;
                if (bounds.Width > bounds.Height)
                {
                    int delta = bounds.Width - bounds.Height;
                    bounds.Width = bounds.Height;
                    bounds.X += delta / 2;
                }
                else if (bounds.Width < bounds.Height)
                {
                    int delta = bounds.Height - bounds.Width;
                    bounds.Height = bounds.Width;
                    bounds.Y += delta / 2;
                }

                if (e.Item.Selected && e.ItemState.HasFlag(ListViewItemStates.Selected) && e.ItemState.HasFlag(ListViewItemStates.Focused))
                    e.Graphics.DrawImage(RLACommon.Properties.Resources.calendar_16_white, bounds);
                else
                    e.Graphics.DrawImage(RLACommon.Properties.Resources.calendar_16, bounds);
            }
            else
            {
                // Setting DrawDefault lets the control draw this cell the standard way.
                e.DrawDefault = true;
                base.OnDrawSubItem(e);
            }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            // With OwnerDraw on, headers must also request default drawing, or they would stay
            // blank.
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }
    }
}
