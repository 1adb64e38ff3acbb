// Stand-in for the Glide UI library (GHI.Glide, GHI.Glide.Display, GHI.Glide.UI), written from this
// project's callers. There is no display: the screen is standard output, where the window on screen
// is printed whenever it changes, one line per child.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using GHI.Glide.Display;
using GHI.Glide.UI;
using Microsoft.SPOT;
using Microsoft.SPOT.Presentation.Media;

namespace GHI.Glide
{
    /// <summary>
    /// Setting MainWindow, or invalidating a window or one of its children, prints the window's
    /// Describe text to standard output under a lock, and only when that text has changed; Glide
    /// itself renders the window to the display. SlideWindow here only swaps MainWindow, and
    /// message boxes are printed too.
    /// </summary>
    public static class Glide
    {
        static readonly object screen = new object();
        static Window mainWindow;
        static string printed;

        public static bool FitToScreen { get; set; }

        public static MessageBoxManager MessageBoxManager { get; } = new MessageBoxManager();

        /// <summary>The window on screen; setting it prints it.</summary>
        public static Window MainWindow
        {
            get { return mainWindow; }
            set
            {
                lock (screen)
                {
                    mainWindow = value;
                    printed = null;
                }
                Print(value);
            }
        }

        /// <summary>Prints the window when it is on screen and its text differs from what was last printed.</summary>
        internal static void Print(Window window)
        {
            lock (screen)
            {
                if (window == null || window != mainWindow)
                {
                    return;
                }
                string text = window.Describe();
                if (text != printed)
                {
                    printed = text;
                    Console.Write(text);
                }
            }
        }
    }

    public static class GlideTouch
    {
        /// <summary>
        /// Empty here, unlike Glide, where this sets up touch input; in this stub, taps come only
        /// through Gadgeteer.Program.Input.
        /// </summary>
        public static void Initialize()
        {
        }
    }

    public static class GlideLoader
    {
        /// <summary>Reads a window in Glide's XML and makes its children.</summary>
        public static Window LoadWindow(string xml)
        {
            XElement root = XElement.Parse(xml);
            XElement element = root.Name == "Window" ? root : root.Element("Window");
            Window window = new Window();
            Place(window, element);
            foreach (XElement childElement in element.Elements())
            {
                DisplayObject child;
                switch (childElement.Name.LocalName)
                {
                    case "Button": child = new Button(); break;
                    case "Image": child = new Image(); break;
                    case "TextBlock": child = new TextBlock(); break;
                    case "DataGrid": child = new DataGrid(); break;
                    case "ProgressBar": child = new ProgressBar(); break;
                    case "Canvas": child = new Canvas(); break;
                    default: throw new ArgumentException("Unknown Glide element " + childElement.Name);
                }
                Place(child, childElement);
                window.AddChild(child);
            }
            return window;
        }

        static void Place(DisplayObject displayObject, XElement element)
        {
            displayObject.Name = (string)element.Attribute("Name");
            displayObject.X = (int?)element.Attribute("X") ?? 0;
            displayObject.Y = (int?)element.Attribute("Y") ?? 0;
            displayObject.Width = (int?)element.Attribute("Width") ?? 0;
            displayObject.Height = (int?)element.Attribute("Height") ?? 0;
            displayObject.Text = (string)element.Attribute("Text") ?? "";
        }
    }

    public enum Direction
    {
        Down,
    }

    public static class Tween
    {
        /// <summary>Puts the target window on screen.</summary>
        public static void SlideWindow(Window fromWindow, Window toWindow, Direction direction)
        {
            // The from window and the direction are ignored: the target window goes on screen at
            // once, without Glide's sliding animation.
            Glide.MainWindow = toWindow;
        }
    }

    public static class Colors
    {
        public const Color Red = (Color)0x0000FF;
    }
}

namespace GHI.Glide.Display
{
    public class DisplayObject
    {
        public DisplayObject()
        {
            Enabled = true;
            Visible = true;
        }

        public string Name { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        internal string Text { get; set; }
        internal Window Parent { get; set; }

        public virtual void Invalidate()
        {
            if (Parent != null)
            {
                Parent.Invalidate();
            }
        }

        /// <summary>The child's line on the printed screen.</summary>
        internal virtual string State()
        {
            return "";
        }
    }

    public class Window : DisplayObject
    {
        readonly List<DisplayObject> children = new List<DisplayObject>();

        public DisplayObject GetChildByName(string name)
        {
            lock (children)
            {
                return children.Find(child => child.Name == name);
            }
        }

        /// <summary>Adds the child on top; a child already there moves to the top.</summary>
        public void AddChild(DisplayObject child)
        {
            lock (children)
            {
                children.Remove(child);
                children.Add(child);
            }
            child.Parent = this;
        }

        public override void Invalidate()
        {
            Glide.Print(this);
        }

        internal string Describe()
        {
            StringBuilder text = new StringBuilder("== " + Name + " ==\n");
            lock (children)
            {
                foreach (DisplayObject child in children)
                {
                    text.Append(child.GetType().Name + " " + child.Name + child.State() + "\n");
                }
            }
            return text.ToString();
        }
    }
}

namespace GHI.Glide.UI
{
    public delegate void OnTap(object sender);

    public delegate void OnTapCell(object sender, TapCellEventArgs args);

    public enum ModalButtons
    {
        Ok,
    }

    public class MessageBoxManager
    {
        internal bool IsOpen { get; private set; }

        /// <summary>Shows the message box: prints its title and message.</summary>
        public void Show(string message, string title, ModalButtons buttons)
        {
            // The buttons argument is ignored and nothing is drawn; unlike Glide's modal box, the
            // message is only printed and the window stays as it was.
            IsOpen = true;
            Console.WriteLine("[" + title + "] " + message);
        }

        /// <summary>Hides the message box: the window under it shows again.</summary>
        public void Hide()
        {
            if (IsOpen)
            {
                IsOpen = false;
                Glide.MainWindow = Glide.MainWindow;
            }
        }
    }

    public class Button : DisplayObject
    {
        public new string Text { get { return base.Text; } set { base.Text = value; } }

        public event OnTap TapEvent;

        /// <summary>A tap on the button: an enabled one raises TapEvent.</summary>
        internal void Tap()
        {
            OnTap handler = TapEvent;
            if (Enabled && handler != null)
            {
                handler(this);
            }
        }

        internal override string State()
        {
            return " \"" + Text + "\"" + (Enabled ? "" : " disabled");
        }
    }

    public class Image : DisplayObject
    {
        public Bitmap Bitmap { get; set; }

        internal override string State()
        {
            return Bitmap == null ? " (no bitmap)" : "";
        }
    }

    public class TextBlock : DisplayObject
    {
        public new string Text { get { return base.Text; } set { base.Text = value; } }

        internal override string State()
        {
            return " \"" + Text + "\"";
        }
    }

    public class ProgressBar : DisplayObject
    {
        public int Value { get; set; }

        internal override string State()
        {
            return Visible ? " " + Value + "%" : " hidden";
        }
    }

    public class TapCellEventArgs
    {
        public TapCellEventArgs(int columnIndex, int rowIndex)
        {
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
        }

        public int ColumnIndex { get; private set; }

        public int RowIndex { get; private set; }
    }

    public class DataGridColumn
    {
        public DataGridColumn(string label, int width)
        {
            Label = label;
            Width = width;
        }

        public string Label { get; private set; }

        public int Width { get; private set; }
    }

    public class DataGridItem
    {
        public DataGridItem(object[] data)
        {
            Data = data;
        }

        public object[] Data { get; private set; }
    }

    public class DataGrid : DisplayObject
    {
        readonly List<DataGridColumn> columns = new List<DataGridColumn>();
        readonly List<DataGridItem> items = new List<DataGridItem>();
        int scrollIndex;

        public DataGrid()
        {
            SelectedIndex = -1;
        }

        public int SelectedIndex { get; set; }

        public int NumItems
        {
            get { lock (items) return items.Count; }
        }

        public event OnTapCell TapCellEvent;

        public void AddColumn(DataGridColumn column)
        {
            columns.Add(column);
        }

        public void AddItem(DataGridItem item)
        {
            lock (items)
            {
                items.Add(item);
            }
        }

        /// <summary>The row's data, null for a row that doesn't exist.</summary>
        public object[] GetRowData(int index)
        {
            lock (items)
            {
                return index >= 0 && index < items.Count ? items[index].Data : null;
            }
        }

        public void ScrollUp(int amount)
        {
            scrollIndex = Math.Max(0, scrollIndex - amount);
        }

        public void ScrollDown(int amount)
        {
            scrollIndex = Math.Max(0, Math.Min(NumItems - 1, scrollIndex + amount));
        }

        /// <summary>
        /// Empty here, while in Glide this draws the grid; in this stub, the rows from the scroll
        /// position appear only when State prints the window.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>A tap on a row raises TapCellEvent.</summary>
        internal void Tap(int row)
        {
            OnTapCell handler = TapCellEvent;
            if (handler != null)
            {
                handler(this, new TapCellEventArgs(0, row));
            }
        }

        internal override string State()
        {
            StringBuilder text = new StringBuilder();
            foreach (DataGridColumn column in columns)
            {
                text.Append(" [" + column.Label + "]");
            }
            lock (items)
            {
                for (int row = scrollIndex; row < items.Count; row++)
                {
                    text.Append("\n  " + (row == SelectedIndex ? "> " : "  ") + row + " " + string.Join(", ", items[row].Data));
                }
            }
            return text.ToString();
        }
    }

    public class Canvas : DisplayObject
    {
        readonly List<string> lines = new List<string>();

        public void Clear()
        {
            lock (lines)
            {
                lines.Clear();
            }
        }

        /// <summary>
        /// Color and thickness are ignored, and nothing is drawn as in Glide; only the two end
        /// points are kept, as text for State.
        /// </summary>
        public void DrawLine(Color color, int thickness, int x1, int y1, int x2, int y2)
        {
            lock (lines)
            {
                lines.Add(x1 + "," + y1 + "-" + x2 + "," + y2);
            }
        }

        /// <summary>
        /// Empty here, unlike Glide, where this draws the canvas.
        /// </summary>
        public void Render()
        {
        }

        internal override string State()
        {
            lock (lines)
            {
                return " " + lines.Count + " lines: " + string.Join(" ", lines);
            }
        }
    }
}
