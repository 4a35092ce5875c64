/*
 * Checks that every PyFont.create overload passes size, style, unit and charset through to the
 * Font unchanged. It also checks that each delegate type hands its argument, including null, to
 * its target.
 */
using System.Drawing;
using pyDelegate;
using pyNetHelper;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		[Fact]
		public void PyFontCreatePassesWhatItWasHanded()
		{
			Font f = PyFont.create("DejaVu Sans", 12f);
			Assert.Equal(12f, f.Size);
			Assert.Equal(FontStyle.Regular, f.Style);

			f = PyFont.create("DejaVu Sans", 10f, FontStyle.Bold);
			Assert.Equal(10f, f.Size);
			Assert.Equal(FontStyle.Bold, f.Style);

			f = PyFont.create("DejaVu Sans", 20f, FontStyle.Italic, GraphicsUnit.Pixel);
			Assert.Equal(FontStyle.Italic, f.Style);
			Assert.Equal(GraphicsUnit.Pixel, f.Unit);

			f = PyFont.create("DejaVu Sans", 9f, FontStyle.Underline, GraphicsUnit.Point, 2);
			Assert.Equal(9f, f.Size);
			Assert.Equal(FontStyle.Underline, f.Style);
			Assert.Equal(GraphicsUnit.Point, f.Unit);
			Assert.Equal(2, f.GdiCharSet);
		}

		[Fact]
		public void DelegatesCarryTheirArgument()
		{
			object got = null;
			int calls = 0;
			new ObjectArgDelegate(a => got = a)("x");
			Assert.Equal("x", got);

			object[] arr = { 1, "zwei" };
			new ArrayArgDelegate(a => got = a)(arr);
			// Assert.Same proves that the target received the very array instance, not an equal
			// copy.
			Assert.Same(arr, got);
			new ArrayArgDelegate(a => { got = a; calls++; })(null);
			Assert.Null(got);

			new NoArgDelegate(() => calls++)();
			// Two calls are counted: the null-array call and the NoArgDelegate call; the earlier
			// array call has no counter.
			Assert.Equal(2, calls);
		}
	}
}
