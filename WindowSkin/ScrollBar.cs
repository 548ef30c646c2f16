using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowSkin
{
	/// <summary>
	/// Skinned scroll bar: Value runs from 0 to Max; a click or a drag puts the thumb under the
	/// mouse.
	/// </summary>
	public class ScrollBar : UserControl
	{
		private int FMax = 100;
		private int FValue;
		private ScrollOrientation FOrientation = ScrollOrientation.VerticalScroll;

		public event EventHandler ValueChanged;

		public ScrollBar()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		public ScrollOrientation Orientation
		{
			get { return FOrientation; }
			set { FOrientation = value; Invalidate(); }
		}

		/// <summary>
		/// A negative maximum counts as 0; the value is kept within the new range.
		/// </summary>
		public int Max
		{
			get { return FMax; }
			set
			{
				FMax = Math.Max(0, value);
				if (FValue > FMax) Value = FMax;
				Invalidate();
			}
		}

		/// <summary>
		/// Kept within 0..Max; ValueChanged is raised only when the value changes.
		/// </summary>
		public int Value
		{
			get { return FValue; }
			set
			{
				int prevValue = FValue;
				SetValue(value);
				if (prevValue != FValue && ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the value within 0..Max without raising ValueChanged.
		/// </summary>
		public void SetValue(int value)
		{
			FValue = Math.Min(Math.Max(0, value), FMax);
			Invalidate();
		}

		private bool IsVertical { get { return FOrientation == ScrollOrientation.VerticalScroll; } }
		private int TrackLength { get { return IsVertical ? Height : Width; } }
		private int ThumbLength { get { return Math.Min(TrackLength, Math.Max(IsVertical ? Width : Height, TrackLength / (FMax + 1))); } }

		private Rectangle ThumbRect
		{
			get
			{
				int pos = FMax == 0 ? 0 : (TrackLength - ThumbLength) * FValue / FMax;
				return IsVertical ? new Rectangle(0, pos, Width, ThumbLength) : new Rectangle(pos, 0, ThumbLength, Height);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush track = new SolidBrush(Palette.Colors[1]))
				e.Graphics.FillRectangle(track, ClientRectangle);
			using (Brush thumb = new SolidBrush(Enabled ? Palette.Colors[6] : Palette.Colors[4]))
				e.Graphics.FillRectangle(thumb, ThumbRect);
			using (Pen border = new Pen(Palette.Colors[4]))
				e.Graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
		}

		private void MoveThumbTo(Point location)
		{
			int room = TrackLength - ThumbLength;
			if (room <= 0) return;
			int pos = (IsVertical ? location.Y : location.X) - ThumbLength / 2;
			Value = (int)Math.Round((double)pos * FMax / room);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) MoveThumbTo(e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left) MoveThumbTo(e.Location);
		}
	}
}
