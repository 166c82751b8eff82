using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Raldatro.Drawing;
using Raldatro.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsForms.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Spins the message loop until done() holds or 5 seconds pass. On timeout it returns
        /// quietly, so the asserts that follow report the failure.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void ClearListView_ZoomDrawsTheAvatarsOfThatSize()
        {
            using (var list = new ClearListView())
            using (var avatar = new Bitmap(64, 32))
            {
                Assert.Equal("h", list.AddAvatar(avatar, "h"));
                list.Zoom = ClearListView.ZoomSize.large;
                Assert.Same(list.LargeImages, list.SmallImageList);
                // An ImageList hands back images at its own ImageSize, so the 64x32 avatar reads
                // back as 32x32.
                Assert.Equal(new Size(32, 32), list.SmallImageList.Images["h"].Size);
            }
        }

        [Fact]
        public void ClearListView_AddAvatarKeepsTheFirstImageOfAHash()
        {
            using (var list = new ClearListView())
            using (var red = new Bitmap(16, 16))
            using (var blue = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
                using (Graphics g = Graphics.FromImage(blue)) g.Clear(Color.Blue);
                list.AddAvatar(red, "h");
                list.AddAvatar(blue, "h");
                Assert.Equal(1, list.SmallImages.Images.Count);
                // A red pixel shows the second add under the same hash was ignored.
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)list.SmallImages.Images["h"]).GetPixel(8, 8).ToArgb());
            }
        }

        [Fact]
        public void ImageManager_ThumbKeepsProportions()
        {
            // Width 64 scaled to 16 is a factor of 4, so height 32 becomes 8.
            using (var image = new Bitmap(64, 32))
                Assert.Equal(new Size(16, 8), ImageManager.GetThumb(16, image).Size);
        }

        [Fact]
        public void KeyUpMessageFilter_SwallowsOnlyItsKey()
        {
            var filter = new KeyUpMessageFilter(Keys.F5);
            Keys seen = Keys.None;
            filter.KeyUp += (s, e) => seen = e.KeyCode;

            // 0x101 is WM_KEYUP with the virtual key in wParam; a key other than F5 must pass
            // through untouched.
            Message other = Message.Create(IntPtr.Zero, 0x101, (IntPtr)Keys.A, IntPtr.Zero);
            Assert.False(filter.PreFilterMessage(ref other));
            Assert.Equal(Keys.None, seen);

            Message m = Message.Create(IntPtr.Zero, 0x101, (IntPtr)Keys.F5, IntPtr.Zero);
            Assert.True(filter.PreFilterMessage(ref m));
            Assert.Equal(Keys.F5, seen);
        }

        [Fact]
        public void RedirectMessageFilter_LeavesOtherWindowsAndMessagesAlone()
        {
            // Only 0x200 and 0x201 from handle 1 are redirected; handle 3 is not a source and
            // 0x202 is not in the list.
            var filter = new RedirectMessageFilter(new[] { 0x200, 0x201 }, new[] { new IntPtr(1) }, new IntPtr(2));
            Message fromOther = Message.Create(new IntPtr(3), 0x200, IntPtr.Zero, IntPtr.Zero);
            Message otherMessage = Message.Create(new IntPtr(1), 0x202, IntPtr.Zero, IntPtr.Zero);
            Assert.False(filter.PreFilterMessage(ref fromOther));
            Assert.False(filter.PreFilterMessage(ref otherMessage));
        }

        [Fact]
        public void NoteControl_ShowGrowsAndHideShrinks()
        {
            using (var form = new Form())
            {
                var note = new NoteControl { Visible = false };
                form.Controls.Add(note);
                form.Show();
                // A short duration keeps both animations well inside the 5 second pump limit.
                note.AnimationSettings.Duration = 50;

                note.Show("Jane is typing", "Away");
                Pump(() => note.Height == 22 && note.FillOpacity == 255);
                Assert.True(note.IsExpanded);
                Assert.Equal(255, note.FillOpacity);
                Assert.Equal("Away", note.RightText);

                note.Hide();
                Pump(() => note.Height == 0 && note.IsFaded);
                Assert.False(note.IsExpanded);
                Assert.True(note.IsFaded);
            }
        }

        [Fact]
        public void Tweener_RunsTheChainedTweenAfterward()
        {
            using (var panel = new Panel { Height = 10 })
            {
                var back = new Tweener(panel, new TweenPairs { { "Height", 5 } }, Tweener.easeOutQuad, 20, 0, null);
                Tweener.add(new Tweener(panel, new TweenPairs { { "Height", 40 } }, Tweener.easeOutQuad, 20, 0, back));
                int highest = 0;
                // The chained tween brings the height back to 5, so the peak is recorded on each
                // poll; waiting ends only once 40 was seen and the height has settled at 5.
                Pump(() => (highest = Math.Max(highest, panel.Height)) == 40 && panel.Height == 5);
                Assert.Equal(40, highest);
                Assert.Equal(5, panel.Height);
            }
        }

        [Fact]
        public void ClearShape_RoundsOnlyTheCornersSet()
        {
            using (var shape = new ClearShape { Size = new Size(40, 20), FillColor = Color.Red, BorderThickness = 0, CornerRadius = 8, TopLeft = true, BackColor = Color.White })
            using (var bitmap = new Bitmap(40, 20))
            {
                shape.DrawToBitmap(bitmap, new Rectangle(0, 0, 40, 20));
                // Only TopLeft is rounded, so (0,0) falls outside the arc and (39,0) stays filled.
                Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(39, 0).ToArgb());
            }
        }
    }
}
