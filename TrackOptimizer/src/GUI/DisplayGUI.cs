/*
 * Builds and drives a Glide touch interface with three screens: a menu, a file list with a
 * progress bar, and a graph screen that plots a processed track. MenuWindow, ProcessWindow and
 * GraphWindow load the screens from resources into a shared window array, and must run in that
 * order: each later screen slides in from the one before, and GraphWindow stops the timer that
 * ProcessWindow starts. Touch taps and two hardware buttons on interrupt ports call the same
 * handlers. Those handlers pick their action by comparing Glide.MainWindow with the array entries.
 * The Processing object set through Processer supplies the file list, the progress value and the
 * result arrays, and it receives the chosen file path.
 */
using System;
using System.Collections;
using Microsoft.SPOT;
using Microsoft.SPOT.IO;
using Microsoft.SPOT.Hardware;
using GHI.Glide;
using GHI.Glide.UI;
using GHI.Glide.Display;
using System.Threading;

namespace TrackOptimizer.GUI
{
	internal class DisplayGUI
	{
		/// <summary>
		/// Drawing surface for the plots, created and added to the graph window by GraphWindow, so
		/// every plot handler needs that method to have run first. Each plot clears it, draws its
		/// line segments and renders it.
		/// </summary>
		private GHI.Glide.UI.Canvas _canvas;
		/// <summary>
		/// The file list on the process screen, taken from that window's layout by ProcessWindow.
		/// The selected row's single cell holds the path handed to Processer.
		/// </summary>
		private GHI.Glide.UI.DataGrid _filesDataGrid;
		/// <summary>
		/// Periodic refresh of the process screen, started in ProcessWindow and disposed in
		/// GraphWindow or DisposeTimer.
		/// </summary>
		private Timer _displayUpdate;
		private TrackOptimizer.Analysis.Processing _processing;
		// The buttons' ports are kept here: an unreferenced port is collected and its button goes dead.
		private InterruptPort _ldr0Button, _ldr1Button;

		/// <summary>
		/// Screens indexed by the Windows enum cast to int. A slot stays null until its loader
		/// method runs, and the hardware button handlers find the current screen by comparing
		/// Glide.MainWindow with these slots.
		/// </summary>
		private Window[] _windows = new Window[4];
		/// <summary>
		/// The graph buttons in the order the hardware buttons step through the plots: the first
		/// button moves one place forward along this list, the second moves one place back. One of
		/// these buttons is kept disabled to mark the plot on screen.
		/// </summary>
		private static readonly string[] GraphButtons = { "btn_trajectory", "btn_elevation", "btn_accelerator", "btn_speed", "btn_consumption" };

		/// <summary>
		/// Mode is -1 after construction and becomes INIT_ANALYSIS when the menu's btn_processcsv
		/// or the first hardware button is pressed on the menu screen. Nothing in this class reads
		/// it back, so the property only serves whoever polls it.
		/// </summary>
		public int Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}
		int _mode;

		/// <summary>
		/// Must be assigned before the refresh timer ticks or any graph is drawn, since
		/// UpdateProcessWindow, process_TapEvent and every plot read from it.
		/// </summary>
		public Analysis.Processing Processer
		{
			get { return _processing; }
			set { _processing = value; }
		}

		/// <summary>
		/// Sets up touch input and scales the Glide layouts to the screen. Both ports use the
		/// internal pull-up with the glitch filter on and fire on a rising edge.
		/// </summary>
		public DisplayGUI()
		{
			GlideTouch.Initialize();
			Glide.FitToScreen = true;

			_mode = -1;

			// инициализация внешних прерываний
			_ldr0Button = new InterruptPort((Cpu.Pin)24, true, Port.ResistorMode.PullUp, Port.InterruptMode.InterruptEdgeHigh);

			_ldr0Button.OnInterrupt += LDR0Button_OnInterrupt;

			_ldr1Button = new InterruptPort((Cpu.Pin)4, true, Port.ResistorMode.PullUp, Port.InterruptMode.InterruptEdgeHigh);

			_ldr1Button.OnInterrupt += LDR1Button_OnInterrupt;
		}

		/// <summary>
		/// On the menu, the first hardware button acts as btn_processcsv; on the file list, it
		/// starts processing of the selected file; on the graph screen, it moves to the next plot.
		/// The current plot is read from whichever graph button is disabled. Each branch re-enables
		/// that button, disables the next one, draws the next plot and returns, so a press advances
		/// exactly one step.
		/// </summary>
		void LDR0Button_OnInterrupt(uint data1, uint data2, DateTime time)
		{
			if (Glide.MainWindow == _windows[(int)TrackOptimizer.GUI.Windows.MENU_WINDOW])
			{
				processCSV_TapEvent(null);

				return;
			}

			if (Glide.MainWindow == _windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW])
			{
				process_TapEvent(null);

				return;
			}
			
			// Checked from trajectory to speed, and no branch matches consumption, so at the end
			// of the list a press does nothing. Example: with elevation disabled, elevation is
			// enabled, accelerator is disabled and the acceleration plot is drawn.
			if (Glide.MainWindow == _windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW])
			{
				// если включен трэки
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_trajectory").Enabled)
				{
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_trajectory").Enabled = true;
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_elevation").Enabled = false;

					graphElev_TapEvent(null);

					return;
				}

				// если включен график высоты
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_elevation").Enabled)
				{
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_elevation").Enabled = true;
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_accelerator").Enabled = false;

					graphAccel_TapEvent(null);

					return;
				}

				// если включен график ускорения
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_accelerator").Enabled)
				{
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_accelerator").Enabled = true;
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_speed").Enabled = false;

					graphSpeed_TapEvent(null);

					return;
				}

				// если включен график скорости
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_speed").Enabled)
				{
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_speed").Enabled = true;
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_consumption").Enabled = false;

					graphCons_TapEvent(null);
				}
			}
		}

		/// <summary>
		/// On the file list, the second hardware button moves the selection down one row; on the
		/// graph screen, it steps back one plot, mirroring the first button's checks from
		/// consumption down to elevation. With the trajectory on screen, or on the menu screen, no
		/// branch matches and the press is ignored.
		/// </summary>
		void LDR1Button_OnInterrupt(uint data1, uint data2, System.DateTime time)
		{
			if (Glide.MainWindow == _windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW])
			{
				scrollDown_TapEvent(null);

				return;
			}

			if (Glide.MainWindow == _windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW])
			{
				// если включен график потребления энергии
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_consumption").Enabled)
				{
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_consumption").Enabled = true;
					_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_speed").Enabled = false;

					graphSpeed_TapEvent(null);

					return;
				}

				// если включен график скорости
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_speed").Enabled)
				{
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_speed").Enabled = true;
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_accelerator").Enabled = false;

					graphAccel_TapEvent(null);

					return;
				}

				// если включен график ускорения
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_accelerator").Enabled)
				{
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_accelerator").Enabled = true;
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_elevation").Enabled = false;

					graphElev_TapEvent(null);

					return;
				}

				// если включен график высоты
				if (!_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
					GetChildByName("btn_elevation").Enabled)
				{
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_elevation").Enabled = true;
					_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].
						GetChildByName("btn_trajectory").Enabled = false;

					graphTraj_TapEvent(null);
				}
			}	
		}

		// событие - клик по кнопке перехода на главный экран
		private void menu_TapEvent(object sender)
		{
			// обновить состояние микроконтроллера
			Microsoft.SPOT.Hardware.PowerState.RebootDevice(false);
		}

		// событие - клик по кнопке перехода на экран выбора файлов
		private void processCSV_TapEvent(object sender)
		{
			// Only changes Mode; this handler neither opens a file nor switches screens.
			Mode = (int) Mode_t.INIT_ANALYSIS;
		}

		// событие - клик по кнопке прокрутки вверх
		private void scrollUp_TapEvent(object sender)
		{
			// Scrolls the view by one row and leaves the selected row as it was, unlike the
			// scroll-down handler.
			_filesDataGrid.ScrollUp(1);
			_filesDataGrid.Invalidate();
		}

		// событие - клик по кнопке прокрутки вниз
		private void scrollDown_TapEvent(object sender)
		{
			// The view scrolls only once the selection is past row 3; the next row is then
			// selected either way. Example: with row 4 selected, the list scrolls by one and row 5
			// becomes selected. With no selection (index -1), row 0 is selected and nothing
			// scrolls.
			if (_filesDataGrid.SelectedIndex > 3)
			{
				_filesDataGrid.ScrollDown(1);
				_filesDataGrid.Invalidate();
			}

			// The tap handler selects the next row only if that row has data; past the last row
			// the selection stays where it is.
			files_TapCellEvent(null, new TapCellEventArgs(0, _filesDataGrid.SelectedIndex + 1));
		}

		// событие - клик по кнопке запуска анализа
		private void process_TapEvent(object sender)
		{
			// A negative index means no row is selected, so the user gets a dialog and processing
			// is not started.
			if (_filesDataGrid.SelectedIndex < 0)
			{
				OkDialog("File not selected", "Please select the file to process, then tap the button.");
			}
			else
			{
				// The grid has one column, so cell 0 is the entry that UpdateProcessWindow copied
				// from Processer.Files.
				String filePath = (String) (_filesDataGrid.GetRowData(_filesDataGrid.SelectedIndex))[0];

				// Setting the path hands the file over. Making the progress bar visible next lets
				// UpdateProcessWindow start copying Processer.Progress into it on its next tick.
				Processer.FilePath = filePath;

				((ProgressBar)_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("progressbar_process")).Visible = true;
			}
		}

		// событие - прокрутка списка выбора файла
		private void files_TapCellEvent(object sender, TapCellEventArgs args)
		{
			// Tapping an empty row of the grid returns null row data here and changes nothing.
			object[] rowdata = _filesDataGrid.GetRowData(args.RowIndex);

			if (rowdata != null)
			{
				_filesDataGrid.SelectedIndex = args.RowIndex;
			}
		}

		// A tapped graph button becomes the disabled one that marks the graph on screen, as the
		// hardware buttons expect.
		private void graphButton_TapEvent(object sender)
		{
			// Every graph button is enabled first, so exactly one, the sender, ends up disabled.
			// GraphWindow attaches this handler before each button's plot handler, so the marker
			// moves before the plot is drawn.
			foreach (string name in GraphButtons)
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName(name).Enabled = true;
			((Button)sender).Enabled = false;
		}

		// событие - клик по кнопке выбора графика высоты
		private void graphElev_TapEvent(object sender)
		{
			// Plots altitude against distance travelled along the simplified track, an ArrayList
			// of SensorsData taken from Processer.Results. Distance is the running sum of
			// GPSCoordsDistanceKM over consecutive points. The first pass sums the total for the x
			// range, and the drawing pass rebuilds the sum segment by segment.
			_canvas.Clear();

			ArrayList track = (ArrayList) Processer.Results["simplified"];
			// Needs at least one point; the first altitude seeds both extremes.
			Analysis.SensorsData first = (Analysis.SensorsData) track[0];

			double MaxElevation = first.gps.Altitude;
			double MinElevation = first.gps.Altitude;
			double MaxTrackDistance = 0.0, MinTrackDistance = 0.0;
			
			for (int i = 0; i < track.Count; i++)
			{
				Analysis.SensorsData d = (Analysis.SensorsData)track[i];

				if (d.gps.Altitude > MaxElevation) MaxElevation = d.gps.Altitude;
				if (d.gps.Altitude < MinElevation) MinElevation = d.gps.Altitude;

				if (i != track.Count - 1) // если не последний
				{
					Analysis.SensorsData d1 = (Analysis.SensorsData)track[i + 1];

					// Each segment uses the next point, so the last point adds no length of its
					// own.
					MaxTrackDistance += Analysis.AnalysisIdentGPS.GPSCoordsDistanceKM(d, d1);
				}
			}

			// Both scales divide by the data range. A track with a single point gives a range of 0
			// and therefore infinite or undefined pixel offsets; a track with no altitude change
			// is drawn flat along the top edge, as the other graphs do with a tiny offset.
			double XScale = (MaxTrackDistance - MinTrackDistance) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Width;
			// Altitude is measured down from the top of the grid. Example: max 300 m, min 200 m
			// and a grid 100 px high give YScale 1.000001, so a point at 250 m lands 49 px below
			// yOrigin after the int cast truncates 49.99995.
			double YScale = (MaxElevation - MinElevation) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Height;
			YScale += 0.000001;
			int xOrigin =
				_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").X;
			int yOrigin =
				_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Y;

			double trackDistance = 0.0;

			// отрисовка графика
			for (int i = 0; i < track.Count - 1; i++)
			{
				Analysis.SensorsData d = (Analysis.SensorsData)track[i];
				Analysis.SensorsData d1 = (Analysis.SensorsData)track[i + 1];

				// trackDistance now ends at d1, so subtracting the segment length again gives the
				// x position of d, the segment's start.
				trackDistance += Analysis.AnalysisIdentGPS.GPSCoordsDistanceKM(d, d1);

				_canvas.DrawLine(Colors.Red,
								 1,
								 xOrigin + (int)((trackDistance - Analysis.AnalysisIdentGPS.GPSCoordsDistanceKM(d, d1)) / XScale),
								 yOrigin + (int)((MaxElevation - d.gps.Altitude) / YScale),
								 xOrigin + (int)(trackDistance / XScale),
								 yOrigin + (int)((MaxElevation - d1.gps.Altitude) / YScale));
			}

			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitY")).Text = "h[m]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitX")).Text = "s[km]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("minValY")).Text = ((int)MinElevation).ToString();
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("maxValY")).Text = ((int)MaxElevation).ToString();

			_canvas.Render();
			_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].Invalidate();
		}

		// событие - клик по кнопке выбора графика трэка
		private void graphTraj_TapEvent(object sender)
		{
			// Plots the simplified track as latitude against longitude inside the grid's box and
			// clears the y-range labels. The bounding box is seeded from the first point, so the
			// search loop starts at index 1.
			_canvas.Clear();

			ArrayList track = (ArrayList)Processer.Results["simplified"];
			Analysis.SensorsData first = (Analysis.SensorsData)track[0];
			
			double MaxLatitude = first.gps.Latitude;
			double MaxLongitude = first.gps.Longitude;
			double MinLongitude = first.gps.Longitude;
			double MinLatitude = first.gps.Latitude;

			for (int i = 1; i < track.Count; i++)
			{
				Analysis.SensorsData d = (Analysis.SensorsData)track[i];

				if (d.gps.Latitude > MaxLatitude) MaxLatitude = d.gps.Latitude;
				if (d.gps.Latitude < MinLatitude) MinLatitude = d.gps.Latitude;
				if (d.gps.Longitude > MaxLongitude) MaxLongitude = d.gps.Longitude;
				if (d.gps.Longitude < MinLongitude) MinLongitude = d.gps.Longitude;
			}

			// Each axis has its own scale, so the track is stretched to fill the grid's width and
			// height. Example: longitudes 20 to 24 on a grid 200 px wide give 0.02 degrees per
			// pixel, so longitude 21 is drawn about 50 px right of xOrigin, less any truncation by
			// the int cast.
			double xScale = (MaxLongitude - MinLongitude) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Width;
			// Latitude is measured down from MaxLatitude, so north is at the top of the grid.
			double yScale = (MaxLatitude - MinLatitude) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Height;
			int xOrigin =
				_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").X;
			int yOrigin =
				_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Y;

			// отрисовка графика
			for (int i = 0; i < track.Count - 1; i++)
			{
				Analysis.SensorsData d1 = (Analysis.SensorsData)track[i];
				Analysis.SensorsData d2 = (Analysis.SensorsData)track[i + 1];

				_canvas.DrawLine(Colors.Red,
								 1,
								 xOrigin + (int)((d1.gps.Longitude - MinLongitude) / xScale),
								 yOrigin + (int)((MaxLatitude - d1.gps.Latitude) / yScale),
								 xOrigin + (int)((d2.gps.Longitude - MinLongitude) / xScale),
								 yOrigin + (int)((MaxLatitude - d2.gps.Latitude) / yScale)
					);
			}

			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitY")).Text = "Lat[o]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitX")).Text = "Lon[o]";
			((TextBlock)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("minValY")).Text = "";
			((TextBlock)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("maxValY")).Text = "";

			_canvas.Render();
			_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].Invalidate();
		}

		// событие - клик по кнопке выбора графика ускорения
		private void graphAccel_TapEvent(object sender)
		{
			// Plots the accelerator values from Processer.Results against their sample index and
			// prints the range labels with two decimals. Element 0 seeds both extremes, so the
			// array needs at least one value. With exactly one value, the drawing loop runs zero
			// times and only the labels change.
			_canvas.Clear();

			double[] a = (double[])Processer.Results["accelerator"];

			// extremums of graphic
			double MinValX = 0.0;
			// x runs from index 0 to the last index. Example: 301 samples on a grid 300 px wide
			// give xScale 1, so sample i is drawn at xOrigin + i.
			double MaxValX = a.Length - 1;
			double MinValY = a[0];
			double MaxValY = a[0];

			for (int i = 1; i < a.Length; i++)
			{
				double dot = a[i];

				if (dot > MaxValY) MaxValY = dot;
				if (dot < MinValY) MinValY = dot;
			}

			double xScale = (MaxValX - MinValX) /
			                _windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Width;
			double yScale = (MaxValY - MinValY) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Height;
			// A tiny offset keeps the divisor above zero when every sample has the same value.
			// With all samples at 5, the range is 0 and yScale becomes 0.000001, so (MaxValY - d)
			// / yScale is 0 and the line lies flat along the top edge of the grid.
			yScale += 0.000001;
			int xOrigin =
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").X;
			int yOrigin =
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Y;


			// отрисовка графика
			for (int i = 0; i < a.Length-1; i++)
			{
				double d1 = a[i];
				double d2 = a[i + 1];

				_canvas.DrawLine(Colors.Red,
								 1,
								 xOrigin + (int)((i - MinValX) / xScale),
								 yOrigin + (int)((MaxValY - d1) / yScale),
								 xOrigin + (int)((i + 1 - MinValX) / xScale),
								 yOrigin + (int)((MaxValY - d2) / yScale)
					);
			}

			((TextBlock)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitY")).Text = "alpha";
			((TextBlock)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitX")).Text = "t[s]";
			((TextBlock)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("minValY")).Text = MinValY.ToString("f2");
			((TextBlock)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("maxValY")).Text = MaxValY.ToString("f2");

			_canvas.Render();
			_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].Invalidate();
		}

		// событие - клик по кнопке выбора графика скорости
		private void graphSpeed_TapEvent(object sender)
		{
			// Draws the speed series the same way as the accelerator plot, but the series is an
			// int array. Each value is widened to double for the scaling, and the range labels are
			// cut to whole numbers.
			_canvas.Clear();

			int[] a = (int[])Processer.Results["speed"];

			// extremums of graphic
			double MinValX = 0.0;
			double MaxValX = a.Length - 1;
			double MinValY = a[0];
			double MaxValY = a[0];

			for (int i = 1; i < a.Length; i++)
			{
				double dot = a[i];

				if (dot > MaxValY) MaxValY = dot;
				if (dot < MinValY) MinValY = dot;
			}

			double xScale = (MaxValX - MinValX) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Width;
			double yScale = (MaxValY - MinValY) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Height;
			yScale += 0.000001;
			int xOrigin =
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").X;
			int yOrigin =
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Y;

			
			// отрисовка графика
			for (int i = 0; i < a.Length - 1; i++)
			{
				double d1 = a[i];
				double d2 = a[i + 1];

				_canvas.DrawLine(Colors.Red,
								 1,
								 xOrigin + (int)((i - MinValX) / xScale),
								 yOrigin + (int)((MaxValY - d1) / yScale),
								 xOrigin + (int)((i + 1 - MinValX) / xScale),
								 yOrigin + (int)((MaxValY - d2) / yScale)
					);
			}

			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitY")).Text =
				"v[km/h]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitX")).Text = "t[s]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("minValY")).Text = ((int)MinValY).ToString();
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("maxValY")).Text =
				((int)MaxValY).ToString();

			_canvas.Render();
			_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].Invalidate();
		}

		// событие - клик по кнопке выбора графика потребления энергии
		private void graphCons_TapEvent(object sender)
		{
			// Draws the consumption series, an int array, exactly as the speed plot does; only the
			// result key and the P[kW] unit label differ.
			_canvas.Clear();

			int[] a = (int[])Processer.Results["consumption"];

			// extremums of graphic
			double MinValX = 0.0;
			double MaxValX = a.Length - 1;
			double MinValY = a[0];
			double MaxValY = a[0];

			for (int i = 1; i < a.Length; i++)
			{
				double dot = a[i];

				if (dot > MaxValY) MaxValY = dot;
				if (dot < MinValY) MinValY = dot;
			}

			double xScale = (MaxValX - MinValX) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Width;
			// Example: values from 10 to 50 on a grid 200 px high give yScale 0.200001, so a value
			// of 30 sits 99 px below yOrigin after 99.9995 is truncated.
			double yScale = (MaxValY - MinValY) /
			                _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Height;
			yScale += 0.000001;
			int xOrigin =
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").X;
			int yOrigin =
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid").Y;

			// отрисовка графика
			for (int i = 0; i < a.Length - 1; i++)
			{
				double d1 = a[i];
				double d2 = a[i + 1];

				_canvas.DrawLine(Colors.Red,
								 1,
								 xOrigin + (int)((i - MinValX) / xScale),
								 yOrigin + (int)((MaxValY - d1) / yScale),
								 xOrigin + (int)((i + 1 - MinValX) / xScale),
								 yOrigin + (int)((MaxValY - d2) / yScale)
					);
			}

			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitY")).Text = "P[kW]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("unitX")).Text = "t[s]";
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("minValY")).Text = ((int)MinValY).ToString();
			((TextBlock) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("maxValY")).Text =
				((int)MaxValY).ToString();

			_canvas.Render();
			_windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].Invalidate();
		}

		/// <summary>
		/// Loads the menu layout from the string resources, wires btn_processcsv and shows the menu
		/// directly, with no slide. It must run before ProcessWindow, which slides in from this
		/// window.
		/// </summary>
		public void MenuWindow()
		{
			_windows[(int)TrackOptimizer.GUI.Windows.MENU_WINDOW]
				= GlideLoader.LoadWindow(Resources.GetString(Resources.StringResources.menu_window));

			((Button)_windows[(int)TrackOptimizer.GUI.Windows.MENU_WINDOW].GetChildByName("btn_processcsv")).TapEvent += processCSV_TapEvent;

			Glide.MainWindow = _windows[(int) TrackOptimizer.GUI.Windows.MENU_WINDOW];
		}

		// событие - загрузить окно со списком файлов
		public void ProcessWindow()
		{
			// Loads the file list screen, wires the menu, scroll and process buttons and the
			// grid's cell taps, and hides the progress bar until a file is started. The grid
			// starts with one 250 px column and no rows, and UpdateProcessWindow fills it from
			// Processer.Files.
			_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW] 
				= GlideLoader.LoadWindow(Resources.GetString(Resources.StringResources.process_window));

			((Button)_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("btn_menu")).TapEvent += menu_TapEvent;
			((Image) _windows[(int) TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("status_bar")).Bitmap =
				Resources.GetBitmap(Resources.BitmapResources.statusBar);
			((Image)_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("status_sd")).Bitmap =
				Resources.GetBitmap(Resources.BitmapResources.sd);

			((Button)_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("btn_scroll_up")).TapEvent += scrollUp_TapEvent;
			((Button)_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("btn_scroll_down")).TapEvent += scrollDown_TapEvent;
			((Button) _windows[(int) TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("btn_process")).TapEvent +=
				process_TapEvent;

			_filesDataGrid = (DataGrid)_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("data_files");
			_filesDataGrid.TapCellEvent += this.files_TapCellEvent;

			((ProgressBar) _windows[(int) TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("progressbar_process")).Visible = false;

			_filesDataGrid.AddColumn(new DataGridColumn("File name", 250));

			_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].AddChild(_filesDataGrid);
			_filesDataGrid.Render();

			Tween.SlideWindow(_windows[(int)TrackOptimizer.GUI.Windows.MENU_WINDOW],
			                  _windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW],
			                  Direction.Down);

			// Due time 0 makes the first refresh run at once; later refreshes follow every
			// DISPLAY_UPDATE_INTERVAL milliseconds on a timer thread.
			_displayUpdate = new Timer(UpdateProcessWindow, null, 0, Constants.DISPLAY_UPDATE_INTERVAL);
		}

		// событие - загрузить окно с графиками и трэком
		public void GraphWindow()
		{
			// Stops the file list refresh before the screen changes; ProcessWindow must already
			// have created the timer.
			_displayUpdate.Dispose();
			_displayUpdate = null;

			_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW] 
				= GlideLoader.LoadWindow(Resources.GetString(Resources.StringResources.graph_window));

			((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_menu")).TapEvent += menu_TapEvent;
			((Image)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("status_bar")).Bitmap =
				Resources.GetBitmap(Resources.BitmapResources.statusBar);
			((Image)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("status_sd")).Bitmap =
				Resources.GetBitmap(Resources.BitmapResources.sd);
			((Image)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("grid")).Bitmap =
				Resources.GetBitmap(Resources.BitmapResources.grid);

			foreach (string name in GraphButtons)
				((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName(name)).TapEvent += graphButton_TapEvent;
			((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_trajectory")).TapEvent += graphTraj_TapEvent;
			((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_elevation")).TapEvent += graphElev_TapEvent;
			((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_accelerator")).TapEvent += graphAccel_TapEvent;
			((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_speed")).TapEvent += graphSpeed_TapEvent;
			((Button) _windows[(int) TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_consumption")).TapEvent
				+= graphCons_TapEvent;

			// по умолчанию включен трэк
			((Button)_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].GetChildByName("btn_trajectory")).Enabled = false;
			
			_canvas = new Canvas();
			_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW].AddChild(_canvas);

			Tween.SlideWindow(_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW],
				_windows[(int)TrackOptimizer.GUI.Windows.GRAPH_WINDOW],
				Direction.Down);

			// No tap has happened yet, so the first plot is drawn directly; btn_trajectory was
			// disabled above to match it.
			graphTraj_TapEvent(null);
		}

		// метод контроля отображения на экране
		private void UpdateProcessWindow(object o)
		{
			// Runs on the timer's thread. While the grid is empty and Processer.Files exists, each
			// name is copied in as one row. Once rows exist, the else branch runs instead, so the
			// list is filled only once. If Files is an empty list, the grid stays empty and the
			// copy is retried on every tick.
			if (_filesDataGrid.NumItems == 0 && Processer.Files != null)
			{
				for (int i = 0; i < Processer.Files.Count; ++i)
				{
					_filesDataGrid.AddItem(new DataGridItem(new object[] { Processer.Files[i] }));
				}
			}
			else
			{
				// The bar becomes visible only in process_TapEvent, so progress is copied only
				// after a file has been started.
				if (_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("progressbar_process").Visible)
				{
					((ProgressBar) _windows[(int) TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("progressbar_process")).Value = 
						Processer.Progress;
					_windows[(int) TrackOptimizer.GUI.Windows.CALC_WINDOW].GetChildByName("progressbar_process").Invalidate();
				}
			}
			// The whole window is repainted on every tick, whether or not anything changed.
			_windows[(int)TrackOptimizer.GUI.Windows.CALC_WINDOW].Invalidate();
		}

		/// <summary>
		/// Stops the refresh timer from outside this class; ProcessWindow must already have created
		/// the timer.
		/// </summary>
		public void DisposeTimer()
		{
			_displayUpdate.Dispose();
		}

		// окошко с информацией
		public void OkDialog(String title, String message)
		{
			// The box is shown from a new thread, so the tap or interrupt handler that asks for it
			// returns at once instead of waiting on Show.
			new Thread(delegate()
			           	{ Glide.MessageBoxManager.Show(message, title, ModalButtons.Ok); }).Start();
		}

		// скрыть диалог
		public void HideDialog()
		{
			// Closes the message box opened through OkDialog.
			Glide.MessageBoxManager.Hide();
		}
	}
}
