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
            bar.Value = 15;
            Assert.Equal(10, bar.Value);
            bar.Value = 10;
            bar.Value = -3;
            Assert.Equal(0, bar.Value);
            Assert.Equal(2, changes);
            bar.SetValue(4);
            Assert.Equal(4, bar.Value);
            Assert.Equal(2, changes);
            bar.Max = 2;
            Assert.Equal(2, bar.Value);
        }

        [Fact]
        public void IntegerBoxKeepsValueWithinMinimumAndMaximum()
        {
            var box = new IntegerBox { MinimumValue = 1, MaximumValue = 5 };
            box.Value = 9;
            Assert.Equal(5, box.Value);
            box.Value = -2;
            Assert.Equal(1, box.Value);
            box.MaximumValue = 0;
            Assert.Equal(-1, box.MinimumValue);
            Assert.Equal(0, box.Value);
        }

        [Fact]
        public void ListsScrollToShowASelectedItemPastTheVisibleRows()
        {
            var strings = new StringList { Height = 136 };
            var objects = new ObjectList { Height = 136 };
            for (int i = 0; i < 20; i++) { strings.Items.Add("item " + i); objects.Add("item " + i); }
            strings.SelectedIndex = 12;
            objects.SelectedIndex = 12;
            Assert.True(strings.ViewFrom > 0 && strings.ViewFrom <= 12);
            Assert.True(objects.ViewFrom > 0 && objects.ViewFrom <= 12);
            Assert.Equal(12 - objects.ViewCount + 1, objects.ViewFrom);
            strings.SelectedIndex = 1;
            Assert.Equal(1, strings.ViewFrom);
        }

        class Player { public string Name { get; set; } public int Points { get; set; } }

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
            view.ClickAt(150, 10);
            Assert.Equal("Cleo", ((Player)view[0]).Name);
            view.ClickAt(150, 10);
            Assert.Equal("Anna", ((Player)view[0]).Name);
            view.ClickAt(50, 10);
            Assert.Equal("Anna", ((Player)view[0]).Name);
            Assert.Equal("Cleo", ((Player)view[2]).Name);
        }
    }
}
