/*
 * Tests pin down the WindowSkin controls: value clamping in ScrollBar, IntegerBox and
 * NumberDevider, the click rules of Button and CheckList, scrolling and sorting in the list
 * controls, z-order under Mono, and reading a palette from an image. Small subclasses expose
 * protected mouse handlers to the tests. The Field helper reads private child fields by
 * reflection, so some tests depend on those private field names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowSkin;
using Xunit;

namespace Ralvoro.Tests
{
    public class WindowSkinTests
    {
        [Fact]
        public void ScrollBarKeepsValueInRangeAndReportsOnlyChanges()
        {
            var bar = new WindowSkin.ScrollBar { Max = 10 };
            int changes = 0;
            bar.ValueChanged += (s, e) => changes++;
            // Value is clamped to 0..Max: 15 becomes 10 and -3 becomes 0; setting 10 again raises
            // no event, so two changes are counted.
            bar.Value = 15;
            Assert.Equal(10, bar.Value);
            bar.Value = 10;
            bar.Value = -3;
            Assert.Equal(0, bar.Value);
            Assert.Equal(2, changes);
            // SetValue changes Value without raising ValueChanged.
            bar.SetValue(4);
            Assert.Equal(4, bar.Value);
            Assert.Equal(2, changes);
            // Lowering Max below Value pulls Value down to the new Max, here from 4 to 2.
            bar.Max = 2;
            Assert.Equal(2, bar.Value);
        }

        [Fact]
        public void UnderMonoAFormsFrameLiesUnderControlsAddedAfterIt()
        {
            using (var form = new Form())
            {
                var border = new Border();
                form.Controls.Add(border);
                var ok = new WindowSkin.Button();
                form.Controls.Add(ok);
                form.Show();
                // In WinForms a lower child index is nearer the front, so the button added after
                // the border must sit above it.
                Assert.True(form.Controls.GetChildIndex(ok) < form.Controls.GetChildIndex(border));
            }
        }

        [Fact]
        public void IntegerBoxKeepsValueWithinMinimumAndMaximum()
        {
            var box = new IntegerBox { MinimumValue = 1, MaximumValue = 5 };
            box.Value = 9;
            Assert.Equal(5, box.Value);
            box.Value = -2;
            Assert.Equal(1, box.Value);
            // A maximum of 0 below the minimum of 1 moves the minimum to -1, and the value 1 is
            // clamped to 0.
            box.MaximumValue = 0;
            Assert.Equal(-1, box.MinimumValue);
            Assert.Equal(0, box.Value);
            box.AllowManualEditing = true;
            Assert.True(System.ComponentModel.TypeDescriptor.GetProperties(box)["AllowManualEditing"].ShouldSerializeValue(box));
            // With the text box emptied, a press of the down button is expected to give -1, the
            // minimum.
            Field<WindowSkin.TextBox>(box, "txtInteger").Text = "";
            Field<IButtonControl>(box, "btnDown").PerformClick();
            Assert.Equal(-1, box.Value);
        }

        static T Field<T>(object control, string name)
        {
            // GetField returns null for an unknown name, so a renamed field makes this throw
            // rather than return a default.
            return (T)control.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);
        }

        class ReleasableButton : WindowSkin.Button
        {
            public void Release(MouseButtons button, int x, int y)
            {
                // OnClick runs for any mouse button released inside the client area, then
                // OnMouseUp follows, so the control itself must ignore a right release.
                if (ClientRectangle.Contains(x, y)) OnClick(new MouseEventArgs(button, 1, x, y, 0));
                OnMouseUp(new MouseEventArgs(button, 1, x, y, 0));
            }
        }

        [Fact]
        public void AButtonGivesItsFormsResultOnlyForALeftReleaseOverIt()
        {
            using (var form = new Form())
            {
                var ok = new ReleasableButton { DialogResult = DialogResult.OK, Size = new Size(80, 24) };
                form.Controls.Add(ok);
                ok.Release(MouseButtons.Right, 5, 5);
                ok.Release(MouseButtons.Left, 200, 5);
                // Neither a right release inside nor a left release at x 200, outside the 80-pixel
                // width, may set the form's DialogResult.
                Assert.Equal(DialogResult.None, form.DialogResult);
                ok.Release(MouseButtons.Left, 5, 5);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void ListsScrollToShowASelectedItemPastTheVisibleRows()
        {
            // At 136 pixels tall with 20 items, row 12 lies below the first visible rows.
            var strings = new StringList { Height = 136 };
            var objects = new ObjectList { Height = 136 };
            for (int i = 0; i < 20; i++) { strings.Items.Add("item " + i); objects.Add("item " + i); }
            strings.SelectedIndex = 12;
            objects.SelectedIndex = 12;
            Assert.True(strings.ViewFrom > 0 && strings.ViewFrom <= 12);
            Assert.True(objects.ViewFrom > 0 && objects.ViewFrom <= 12);
            // ObjectList scrolls just far enough to make row 12 its last visible row, so ViewFrom
            // = 12 - ViewCount + 1.
            Assert.Equal(12 - objects.ViewCount + 1, objects.ViewFrom);
            strings.SelectedIndex = 1;
            // Selecting a row above the view scrolls up until that row is the first visible one.
            Assert.Equal(1, strings.ViewFrom);
            objects.Clear();
            objects.Add("again");
            Assert.Equal(0, objects.SelectedIndex);
            Assert.Equal(0, objects.ViewFrom);
        }

        class Player { public string Name { get; set; } public int Points { get; set; } public Player Partner { get; set; } }

        [Fact]
        public void ObjectListViewKeepsSelectionViewAndCellsRightAsObjectsGo()
        {
            var view = new ObjectListView { Size = new Size(300, 200) };
            view.Columns.Add(new ObjectListViewColumn { Name = "Name", Text = "Name", Width = 100 });
            // A dotted column name reads a nested property; Partner is null for every player here.
            view.Columns.Add(new ObjectListViewColumn { Name = "Partner.Name", Text = "Partner", Width = 100 });
            for (int i = 0; i < 30; i++) view.Add(new Player { Name = "P" + i });
            view.SelectedIndex = 29;
            int changes = 0;
            view.SelectedIndexChanged += (s, e) => changes++;
            // Removing the selected last row moves the selection and raises SelectedIndexChanged
            // once, and P28 is still rendered.
            view.RemoveAt(29);
            Assert.Equal(1, changes);
            Assert.Contains("P28", view.ToHtmlTableString());
            view.Clear();
            view.Add(new Player { Name = "Anna" });
            // FViewFrom, read by reflection, must return to 0 once the list is cleared and
            // refilled.
            Assert.Equal(0, Field<int>(view, "FViewFrom"));
        }

        class ClickableListView : ObjectListView
        {
            public void ClickAt(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        [Fact]
        public void ObjectListViewSortsByAClickedColumn()
        {
            var view = new ClickableListView { Size = new Size(300, 200) };
            view.Columns.Add(new ObjectListViewColumn { Name = "Name", Text = "Name", Width = 100, Sortable = true });
            view.Columns.Add(new ObjectListViewColumn { Name = "Points", Text = "Points", Width = 100, Sortable = true });
            view.Add(new Player { Name = "Cleo", Points = 1 });
            view.Add(new Player { Name = "Anna", Points = 3 });
            view.Add(new Player { Name = "Bert", Points = 2 });
            // Columns are 100 pixels wide, so x 150 hits Points: the first click sorts ascending
            // (Cleo, 1 point, first) and the second descending (Anna, 3 points, first).
            view.ClickAt(150, 10);
            Assert.Equal("Cleo", ((Player)view[0]).Name);
            view.ClickAt(150, 10);
            Assert.Equal("Anna", ((Player)view[0]).Name);
            // x 50 hits Name, sorted ascending: Anna first and Cleo last.
            view.ClickAt(50, 10);
            Assert.Equal("Anna", ((Player)view[0]).Name);
            Assert.Equal("Cleo", ((Player)view[2]).Name);
        }
        class ClickableCheckList : CheckList
        {
            public void ClickAt(int x, int y) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        [Fact]
        public void CheckListChecksBySetCheckedAndByAClickOnTheBox()
        {
            var list = new ClickableCheckList { Height = 136 };
            foreach (var name in new[] { "Anna", "Bert", "Cleo" }) list.Add(name);
            // Dora is added with true; a later click on her box leaves the count at 2.
            list.Add("Dora", true);
            list.SetChecked(1, CheckState.Checked);
            Assert.Equal(new object[] { "Bert" }, list.CheckedObjects);
            list.SelectedIndex = 2;
            // The click at (10, 5) is expected to toggle the selected row, Cleo, not the row at
            // that height; a click at x 60, off the box, changes nothing.
            list.ClickAt(10, 5);
            Assert.Equal(new object[] { "Bert", "Cleo" }, list.CheckedObjects);
            list.ClickAt(60, 5);
            Assert.Equal(2, list.CheckedObjectsCount);
            list.SelectedIndex = 3;
            list.ClickAt(10, 5);
            Assert.Equal(2, list.CheckedObjectsCount);
        }

        [Fact]
        public void NumberDeviderShiftIsCappedByTheSmallerStartAndInitWantsValuesThatCancel()
        {
            var devider = new NumberDevider();
            // After this Init the left value is 30; two left presses bring it to 80, the smaller
            // of 120 and 80, with the right value at its negative.
            devider.Init(120, 80, 30, -30, 30);
            Assert.Equal(30, devider.LeftValue);
            var left = (IButtonControl)typeof(NumberDevider).GetField("btnLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(devider);
            left.PerformClick();
            left.PerformClick();
            Assert.Equal(80, devider.LeftValue);
            Assert.Equal(-80, devider.RightValue);
            // Init must throw when the two values do not cancel (20 and -10), and also when they
            // cancel but the last argument, 10, differs from them.
            Assert.ThrowsAny<Exception>(() => devider.Init(120, 80, 20, -10, 10));
            Assert.ThrowsAny<Exception>(() => devider.Init(120, 80, 15, -15, 10));
        }

        [Fact]
        public void PaletteFromPictureTakesTheColourRunsOfTheMiddleRow()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".png");
            // In the 4x3 bitmap the middle row reads red, red, blue, red and the top row is green,
            // so only the middle row may be read.
            using (var bitmap = new Bitmap(4, 3))
            {
                Color[] row = { Color.Red, Color.Red, Color.Blue, Color.Red };
                for (int x = 0; x < 4; x++) { bitmap.SetPixel(x, 1, row[x]); bitmap.SetPixel(x, 0, Color.Green); }
                bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            var colors = PaletteControl.PaletteFromPicture(file);
            // Equal neighbours merge into one run, so four pixels give red, blue, red, and the
            // second red run stays separate from the first.
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb(), Color.Red.ToArgb() }, Array.ConvertAll(colors, c => c.ToArgb()));
            // A missing file gives null.
            Assert.Null(PaletteControl.PaletteFromPicture(file + ".missing"));
        }
    }
}
