namespace TrackOptimizer.GUI
{
	/// <summary>
	/// Modes that the menu requests; Program.Start acts on INIT_ANALYSIS.
	/// </summary>
	internal enum Mode_t
	{
		INIT_ANALYSIS = 2
	}
}
