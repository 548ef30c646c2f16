/*
 * Keeps a check state and a read-only flag for every item of an ObjectList and draws each item as
 * a checkbox image followed by its text. The states sit in CheckedList, which is indexed in step
 * with the base items (FItems), so every add, remove and clear override changes both lists
 * together. A click in the left 25 pixels or the Space key toggles the selected item through
 * InverseCheck. InverseCheck skips read-only items and calls SetChecked, which stores the new
 * state, raises ItemCheck and redraws the item.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace WindowSkin
{
	public class CheckList : ObjectList
	{
		/// <summary>
		/// These four bitmaps are static, so they are read from CheckBoxPainter once and shared by
		/// every CheckList instance.
		/// </summary>
		private static Bitmap bmpChecked =  WindowSkin.CheckBoxPainter.Checked;
		private static Bitmap bmpUnchecked = WindowSkin.CheckBoxPainter.Unchecked;
		private static Bitmap bmpCheckedReadOnly =  WindowSkin.CheckBoxPainter.CheckedDisabled;
		private static Bitmap bmpUncheckedReadOnly =  WindowSkin.CheckBoxPainter.UncheckedDisabled;
		/// <summary>
		/// Entry i holds the state of item i in FItems; every method that indexes one list by the
		/// other's position relies on both lists having the same length and order.
		/// </summary>
		List<CheckBoxState> CheckedList = new List<CheckBoxState>();
		
		/// <summary>
		/// This delegate field backs the ItemCheck event, and SetChecked invokes it directly.
		/// </summary>
		private ItemCheckEventHandler itemCheckHandler;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// This class is mutable, and SetChecked changes State in place. The static properties
		/// therefore build a new instance on each read, so no two list entries share one object.
		/// </summary>
		private class CheckBoxState
		{
			public CheckState State;
			public bool ReadOnly;
			public CheckBoxState(CheckState state) 
			{
				this.State = state;
			}
			public CheckBoxState(CheckState state, bool readOnly)
				: this(state)
			{
				this.ReadOnly = readOnly;
			}
			public static CheckBoxState Checked
			{
				get{return new CheckBoxState(CheckState.Checked);}
			}
			public static CheckBoxState Unchecked
			{
				get{return new CheckBoxState(CheckState.Unchecked);}
			}
			public static CheckBoxState Indeterminate
			{
				get{return new CheckBoxState(CheckState.Indeterminate);}
			}
		}
		public CheckList()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		/// <summary>
		/// The state is appended after base.Add, so its position matches the returned index. New
		/// items start unchecked and editable.
		/// </summary>
		public override int Add(object item)
		{
			int i = base.Add(item);
			CheckedList.Add(CheckBoxState.Unchecked);
			return i;
		}
		public int Add(object item, bool readOnly)
		{
			int i = base.Add(item);
			CheckedList.Add(new CheckBoxState(CheckState.Unchecked, readOnly));
			return i;
		}
		/// <summary>
		/// This overload lets an item start checked or indeterminate and fixed at the same time;
		/// the state is not validated.
		/// </summary>
		public int Add(object item, CheckState state, bool readOnly)
		{
			int i = base.Add(item);
			CheckedList.Add(new CheckBoxState(state, readOnly));
			return i;
		}
		public override void Clear ()
		{
			base.Clear ();
			CheckedList.Clear();
		}
		public override void RemoveAt(int index)
		{
			base.RemoveAt (index);
			CheckedList.RemoveAt(index);
		}
		/// <summary>
		/// Only the first occurrence found by IndexOf is removed from both lists; a value that is
		/// not in the list is ignored.
		/// </summary>
		public override void Remove(object value)
		{
			int ind = FItems.IndexOf(value);
			if (ind != -1)
			{
				base.RemoveAt(ind);
				CheckedList.RemoveAt(ind);
			}
		}
		/// <summary>
		/// The image depends only on Checked versus not Checked, so an Indeterminate entry is drawn
		/// like an unchecked one.
		/// </summary>
		protected override void DrawItemText(ObjectListItemArgs args)
		{
			Point pt = args.Bounds.Location;
			pt.Offset(2, 2);
			Bitmap bp = null;
			if (CheckedList[args.ItemIndex].ReadOnly)
			{
				if (CheckedList[args.ItemIndex].State == CheckState.Checked)
					bp = bmpCheckedReadOnly;
				else bp = bmpUncheckedReadOnly;
			}
			else
				if (CheckedList[args.ItemIndex].State == CheckState.Checked)
					bp = bmpChecked;
				else bp = bmpUnchecked;

			args.Graphics.DrawImage(bp, pt);
			Rectangle r = args.Bounds;
			using(System.Drawing.Pen pen = new System.Drawing.Pen(Palette.Colors[5])) args.Graphics.DrawRectangle(pen, r);
			// For item bounds (0, 20, 100, 16), the text rectangle becomes (16, 20, 84, 16), so
			// the text starts to the right of the checkbox image.
			r.Offset(16, 0);
			r.Width -= 16;
			args.Graphics.DrawString(args.Item.ToString(), this.Font, args.TextBrush, r, args.StringFormat);
		}
		/// <summary>
		/// An index outside the list does nothing. ItemCheck is raised even when the state does not
		/// change, and it receives the new state followed by the old one. This method ignores
		/// ReadOnly, so code can still change read-only items.
		/// </summary>
		public void SetChecked(int index, CheckState value)
		{
			if (CheckedList.Count > index && index >= 0)
			{
				CheckState old = this.CheckedList[index].State;
				this.CheckedList[index].State = value;
				if (itemCheckHandler != null) itemCheckHandler(this, new ItemCheckEventArgs(index, CheckedList[index].State, old));
				DrawItem(index);
			}
		}
		/// <summary>
		/// The getter returns the items whose state is exactly Checked, in list order;
		/// Indeterminate items are left out.
		/// </summary>
		public object [] CheckedObjects
		{
			get
			{
				ArrayList al = new ArrayList();
				for(int i = 0; i < FItems.Count; i++)
				{
					if (CheckedList[i].State == CheckState.Checked) al.Add(FItems[i]);
				}
				return al.ToArray();
			}
			// Items in the array are checked; an item not yet in the list is first appended
			// unchecked and editable, then checked. Items missing from the array keep their
			// current state.
			set
			{
				int ind;
				foreach(object item in value)
				{
					ind = FItems.IndexOf(item);
					if (ind >= 0)
					{
						SetChecked(ind, CheckState.Checked);
					}
					else
					{
						ind = Add(item);
						SetChecked(ind, CheckState.Checked);
					}
				}
			}
		}
		/// <summary>
		/// Indeterminate entries are not counted, so this matches the length of CheckedObjects.
		/// </summary>
		public int CheckedObjectsCount
		{
			get
			{
				int i = 0;
				foreach (CheckBoxState cs in this.CheckedList)
					if (cs.State == CheckState.Checked) i++;
				return i;
			}
		}
		
		/// <summary>
		/// Only Checked becomes Unchecked; both Unchecked and Indeterminate become Checked.
		/// </summary>
		protected void InverseCheck(int index)
		{
			if (CheckedList[index].ReadOnly) return;
			
			if (CheckedList[index].State == CheckState.Checked)
				SetChecked(index, CheckState.Unchecked);
			else
				SetChecked(index, CheckState.Checked);
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick (e);

			// The click is handled by the base class first, so the toggle acts on the
			// SelectedIndex it leaves. Only clicks within 25 pixels of the left edge toggle the
			// item.
			if (e.X < 25) 
				if (SelectedIndex >= 0)
					InverseCheck(SelectedIndex);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Space toggles the selected item, and the key is still passed to the base class,
			// whose result is returned.
			if (keyData == Keys.Space)
				if (SelectedIndex >= 0)
					InverseCheck(SelectedIndex);

			return base.ProcessCmdKey (ref msg, keyData);
		}

		/// <summary>
		/// The add and remove accessors work directly on the delegate field that SetChecked
		/// invokes.
		/// </summary>
		public event ItemCheckEventHandler ItemCheck
		{
			add{itemCheckHandler += value;}
			remove{itemCheckHandler -= value;}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
