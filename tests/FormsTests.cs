/*
 * Windows Forms tests for owner-window wrappers, list-view column sorting, last-column sizing,
 * mouse-move filtering in SsListView and index-based radio-button groups. Each test creates and
 * shows a real Form so that handles exist before the checks. The assembly attribute runs the tests
 * one at a time; one test sets a static mouse-state field that any other test running at the same
 * moment would also see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Seal.Scoal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seal.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Both wrapper types are tried: ShowDialog with either makes the wrapped form the dialog's
        /// Owner, and closing on Shown without setting a result yields Cancel.
        /// </summary>
        [Fact]
        public void WindowWrappers_ActAsOwners()
        {
            using (var owner = new Form())
            {
                owner.Show();
                foreach (IWin32Window wrapper in new IWin32Window[] { new WindowWrapper(owner.Handle), new Seal.General.WindowWrapper(owner.Handle) })
                {
                    using (var dialog = new Form())
                    {
                        dialog.Shown += (s, e) => dialog.Close();
                        Assert.Equal(DialogResult.Cancel, dialog.ShowDialog(wrapper));
                        Assert.Same(owner, dialog.Owner);
                    }
                }
            }
        }

        /// <summary>
        /// Shared setup: a details view that fills the form, added and shown so the list has a
        /// handle before columns and items go in.
        /// </summary>
        static ListView ShownListView(Form form, ListView list)
        {
            list.View = View.Details;
            list.Dock = DockStyle.Fill;
            form.Controls.Add(list);
            form.Show();
            return list;
        }

        [Fact]
        public void ColumnSorter_SortsByColumnEitherWay()
        {
            using (var form = new Form())
            {
                // Ascending on column 1 orders "b", "C", "a" as a, b, C, i.e. items 3, 1, 2; an
                // ordinal comparison would have put "C" first.
                var sorter = new ListViewColumnSorter { SortColumn = 1, Order = SortOrder.Ascending };
                var list = ShownListView(form, new ListView { ListViewItemSorter = sorter });
                list.Columns.Add("A");
                list.Columns.Add("B");
                list.Items.Add(new ListViewItem(new[] { "1", "b" }));
                list.Items.Add(new ListViewItem(new[] { "2", "C" }));
                list.Items.Add(new ListViewItem(new[] { "3", "a" }));

                list.Sort();
                Assert.Equal(new[] { "3", "1", "2" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                sorter.Order = SortOrder.Descending;
                list.Sort();
                Assert.Equal(new[] { "2", "1", "3" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // With SortOrder.None, Compare returns 0 for these two items.
                sorter.Order = SortOrder.None;
                Assert.Equal(0, sorter.Compare(list.Items[0], list.Items[1]));
            }
        }

        [Fact]
        public void SsListView_LastColumnFillsTheRest()
        {
            using (var form = new Form { ClientSize = new System.Drawing.Size(600, 300) })
            {
                var list = (SsListView)ShownListView(form, new SsListView());
                list.SetDoubleBuffered(true);
                list.Columns.Add("A", 100);
                list.Columns.Add("B", 150);
                list.AdjustLastColumnWidth();
                // With two columns the last column keeps its width of 150.
                Assert.Equal(150, list.Columns[1].Width);

                list.Columns.Add("C", 120);
                list.Columns.Add("D", 80);
                list.AdjustLastColumnWidth();
                // With four columns, column D gets the client width minus 100 + 150 + 120 = 370.
                Assert.Equal(list.ClientSize.Width - 370, list.Columns[3].Width);

                // Column D still gets client width minus 370 after column 0 is widened to 1000, so
                // column 0's current width is not part of the sum.
                list.Columns[0].Width = 1000;
                list.AdjustLastColumnWidth();
                Assert.Equal(list.ClientSize.Width - 370, list.Columns[3].Width);
            }
        }

        [Fact]
        public void SsListView_PassesMouseMoveOnlyWhileLeftButtonIsDown()
        {
            using (var form = new Form())
            {
                var list = ShownListView(form, new SsListView());
                int moves = 0;
                list.MouseMove += (s, e) => moves++;
                // Mono's X11 backend keeps the button state in a private static field; setting it
                // to Left makes the control see the left button held.
                var mouseState = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("MouseState", BindingFlags.Static | BindingFlags.NonPublic);
                var wndProc = typeof(SsListView).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                // Sends WM_MOUSEMOVE (0x0200) straight into WndProc by reflection, with lParam
                // packing x = 5 and y = 5.
                Action move = () => wndProc.Invoke(list, new object[] { Message.Create(list.Handle, 0x0200, IntPtr.Zero, (IntPtr)0x00050005) });
                try
                {
                    mouseState.SetValue(null, MouseButtons.Left);
                    move();
                    Assert.Equal(1, moves);
                }
                finally
                {
                    // Reset in finally so later tests see no button held even if the assert fails.
                    mouseState.SetValue(null, MouseButtons.None);
                }
                // With no button down the move is swallowed, so the handler count stays at 1.
                move();
                Assert.Equal(1, moves);
            }
        }

        [Fact]
        public void RadioGroup_SetsReadsAndEnablesByIndex()
        {
            using (var form = new Form())
            {
                var buttons = new List<RadioButton> { new RadioButton(), new RadioButton(), new RadioButton() };
                form.Controls.AddRange(buttons.ToArray());
                form.Show();
                // No button checked reads as -1.
                Assert.Equal(-1, SsRadioGroup.RadioGroupValue(buttons));

                SsRadioGroup.SetRadioGroup(buttons, 2);
                Assert.Equal(2, SsRadioGroup.RadioGroupValue(buttons));
                SsRadioGroup.SetRadioGroup(buttons, 1);
                Assert.Equal(1, SsRadioGroup.RadioGroupValue(buttons));
                // Setting index 1 after index 2 clears index 2.
                Assert.False(buttons[2].Checked);

                // Index 3 is out of range for three buttons; every button ends up unchecked and
                // the group reads -1 again.
                SsRadioGroup.SetRadioGroup(buttons, 3);
                Assert.Equal(-1, SsRadioGroup.RadioGroupValue(buttons));
                SsRadioGroup.SetRadioGroupEnabled(buttons, false);
                Assert.All(buttons, b => Assert.False(b.Enabled));
            }
        }
    }
}
