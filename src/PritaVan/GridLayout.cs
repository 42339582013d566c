/*
 * Works out the pixel height of a grid of equal cells that wraps to the available width, and
 * stores the column count it used in a static field shared by all instances.
 */
namespace PritaVan;

internal sealed class GridLayout
{
	private static int columns;
	private int position;
	private static readonly int maxHeight = 32000;

	internal GridLayout()
	{
	}

	internal static int Columns
	{
		get
		{
			return GridLayout.columns;
		}
		set
		{
			GridLayout.columns = value;
		}
	}

	internal int Position
	{
		get
		{
			return this.position;
		}
		set
		{
			this.position = value;
		}
	}

	internal static int ComputeGridHeight(int itemCount, global::System.Drawing.Size cellSize, int availableWidth, int padding)
	{
		int height = padding / 2;
		int rows;
		// Also updates the shared Columns value.
		GridLayout.columns = global::System.Math.Max(1, availableWidth / cellSize.Width);
		if (itemCount <= 0)
		{
			rows = 0;
		}
		else
		{
			// Ceiling division: 10 items in cells 100 wide with width 250 gives 2 columns and 5
			// rows. With height 80 and padding 10 the result is 5 + 400 = 405.
			rows = (itemCount + (GridLayout.columns - 1)) / GridLayout.columns;
		}
		height += rows * cellSize.Height;
		return global::System.Math.Min(height, GridLayout.maxHeight);
	}
}
