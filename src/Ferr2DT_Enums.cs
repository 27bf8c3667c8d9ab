using UnityEngine;

	/// <summary>
	/// Holds information about how the terrain should be constructed.
	/// Closed - Builds a full closed loop with no open edges.
	/// Skirt - Builds an open path with 2 vertices above the two closed points (creates an 'open' appearance).
	/// None - No end vertices added (device doesn't work in practice, but here for maximum flexitibility/for future features.
    /// InvertedClosed - Builds a closed terrain mesh with vertices on the opposite side from None (ie, top for Bottom direction).
	/// </summary>
	public enum Ferr2DT_FillMode
	{
		Closed, Skirt, None, InvertedClosed,
        FillOnlyClosed, FillOnlySkirt
	}

	/// <summary>
	/// Simple flag to pass to any functions using directional terrain options.
	/// </summary>
	public enum Ferr2DT_TerrainDirection
	{
		Top,
		Left,
		Right,
		Bottom,
		None = 100
	}
