namespace TrackOptimizer.GUI
{
	/// <summary>
	/// Slots of DisplayGUI's windows.
	/// </summary>
	internal enum Windows
	{
		MENU_WINDOW,
		CALC_WINDOW,
		GRAPH_WINDOW
	}
}
