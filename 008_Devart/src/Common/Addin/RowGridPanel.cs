/*
 * Builds a scrollable grid of message rows from a DataTable. Assigning DataSource disposes the
 * previous controls, then creates a two-column ListView header and a RowsPanel. For each row it
 * adds a bordered project cell, a severity icon with read-only description text, and a Fix button
 * when the row's Action value is nonzero. Consecutive rows with an equal Project value share one
 * project cell that grows by one line per row, and a group containing any non-informational row is
 * recolored by HighlightRows. The per-row controls are kept in rowCells, which AdjustForScrollbar
 * later walks to widen and re-anchor them, so it must be called after DataSource is set; Fix
 * clicks go to the handlers added through AddFixHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Diagnostics;

using Devart.Common;

namespace Devart.Common.Addin
{
	/// <summary>
	/// Panel that shows a table of project messages with severity icons and fix buttons.
	/// </summary>
	class RowGridPanel : System.Windows.Forms.Panel
	{
		#region Columns management

		/// <summary>
		/// Replaced with a new header each time DataSource is assigned; its column 1 is the
		/// Description header that AdjustForScrollbar and OnTaskPanelResize resize.
		/// </summary>
		public ListView HeaderListView;
		/// <summary>
		/// Holds the project cells, the row cells and the Fix buttons, placed directly under the
		/// header at y = headerHeight; recreated on every DataSource assignment.
		/// </summary>
		public System.Windows.Forms.Panel RowsPanel;
		/// <summary>
		/// Data table
		/// </summary>
		private DataTable dataTable;
		/// <summary>
		/// Columns names
		/// </summary>
		private string[] columnNames;
		/// <summary>
		/// Columns widths
		/// </summary>
		private int[] columnWidths;
		/// <summary>
		/// Size of lines
		/// </summary>
		private int lineHeight = 34;
		/// <summary>
		/// Size of header
		/// </summary>
		private int headerHeight = 17;
		/// <summary>
		/// Table cells
		/// </summary>
		private System.Collections.ArrayList rowCells = null;
		/// <summary>
		/// Border color
		/// </summary>
		private Color borderColor = SystemColors.ControlDark;
		/// <summary>
		/// Master color
		/// </summary>
		private Color masterColor = SystemColors.Window;
		/// <summary>
		/// Diff color
		/// </summary>
		private Color diffColor = SystemColors.Window;
		/// <summary>
		/// Backcolor
		/// </summary>
		private Color backgroundColor;

		/// <summary>
		/// Severity icons, indexed directly by the integer in the Type column.
		/// </summary>
		private ImageList imageList;

		/// <summary>
		/// Extra spacing between project groups
		/// </summary>
		private int groupSpacing = 0;

		/// <summary>
		/// Handlers called when one of the fix buttons was clicked
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EventHandler fixHandlers;

		/// <summary>
		/// Creates empty list
		/// </summary>
		public RowGridPanel()
		{
			imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth8Bit;
			imageList.ImageSize = new Size(16, 16);
			imageList.TransparentColor = Color.Magenta;

			// The bitmaps are embedded resources whose names are prefixed with the assembly name;
			// the order in which they are added fixes their indexes 0, 1 and 2.
			System.Reflection.Assembly executingAssembly = this.GetType().Assembly;
			String namespaceName = executingAssembly.GetName().Name;

			System.IO.Stream imageStream = executingAssembly.GetManifestResourceStream(namespaceName + ".infoBubble.bmp");
			imageList.Images.Add(Image.FromStream(imageStream));
			imageStream = executingAssembly.GetManifestResourceStream(namespaceName + ".Warning.bmp");
			imageList.Images.Add(Image.FromStream(imageStream));
			imageStream = executingAssembly.GetManifestResourceStream(namespaceName + ".CriticalError.bmp");
			imageList.Images.Add(Image.FromStream(imageStream));

			AutoScroll = true;

			// Hide horizontal scrollbar
			AutoScrollMinSize = new Size(0, 1);
			HorizontalScroll.Enabled = false;
			VerticalScroll.Enabled = true;

			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			Controls.AddRange(new Control[] { HeaderListView });
			// The two arrays correspond by position: index 0..4 both names the DataTable column
			// read for a cell and gives its pixel width, with a zero-width Checked column between
			// Description and Button.
			columnNames = new string[] {	"Project", "Type", "Description",	"Checked", "Button" };
			columnWidths = new int[] {		150, 30, 300,  0, 50 };

			// Both branches yield masterColor's value, since they differ only when the two colors
			// are unequal.
			backgroundColor = diffColor == masterColor ? diffColor : masterColor;
			BackColor = backgroundColor;
		}

		/// <summary>
		/// Adjust table width
		/// </summary>
		/// <param name="isVerticalScrollVisible"></param>
		public void AdjustForScrollbar(bool isVerticalScrollVisible)
		{
			// Assumed width of the vertical scrollbar, taken back from widened controls when this
			// panel's own scrollbar shows.
			int scrollBarWidth = 15;

			// Grows RowsPanel by one pixel when it ends above the client area, and pins that size
			// as its minimum so later anchoring cannot shrink it below it.
			if (RowsPanel.Bottom < ClientRectangle.Bottom)
			{
				RowsPanel.Height = RowsPanel.Height + 1;
				RowsPanel.MinimumSize = new Size(RowsPanel.Size.Width, RowsPanel.Size.Height);
			}

			// Anchors are switched from the fixed Top/Left used while building, so the header, the
			// rows and the cells track later resizes of this panel.
			HeaderListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			RowsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			// Extra width handed to the Description column and to every row; e.g. a client width
			// of 600 against the 530-pixel table gives 70.
			int width_to_add = isVerticalScrollVisible ? ClientSize.Width - RowsPanel.Width : 0;
			if (isVerticalScrollVisible)
			{
				RowsPanel.Width = ClientSize.Width;
				HeaderListView.Width = ClientSize.Width;

				RowsPanel.Height = RowsPanel.Height < ClientSize.Height ? ClientSize.Height - 1 : RowsPanel.Height;
				HeaderListView.Height = HeaderListView.Height < ClientSize.Height ? ClientSize.Height - 1 : HeaderListView.Height;
			}

			// Scrollbar width is subtracted only when this panel's own vertical scrollbar is
			// actually visible, not merely when the caller reports one.
			bool isVerticalScroll = VerticalScroll.Visible && isVerticalScrollVisible;
			if (isVerticalScrollVisible)
				HeaderListView.Columns[1].Width += width_to_add;

			if (isVerticalScroll)
				HeaderListView.Columns[1].Width -= scrollBarWidth;

			// Each entry holds five slots: project panel, icon background panel, description box,
			// an unused Checked slot, and the Fix button or null.
			foreach (ArrayList cells in rowCells)
			{
				// Button is placed on the right of the table
				Control task_button = (Control)cells[4];
				// The type test also skips rows without a Fix button, whose slot is null.
				if (task_button is Button)
				{
					if (isVerticalScrollVisible)
						task_button.Left += width_to_add;

					if (isVerticalScroll)
						task_button.Location = new Point(task_button.Location.X - scrollBarWidth, task_button.Location.Y);

					task_button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
					task_button.BackColor = SystemColors.ButtonFace;
					task_button.ForeColor = SystemColors.ControlText;
				}

				// Second column - message panel.
				Control task_panel = (Control)cells[1];
				// The parent is the bordered panel created in the setter; widening it lets the
				// docked background panel follow.
				if (task_panel is Panel && task_panel.Parent != null)
				{
					if (isVerticalScrollVisible)
						task_panel.Parent.Width += width_to_add;

					if (isVerticalScroll)
						task_panel.Parent.Size = new Size(task_panel.Parent.Size.Width - scrollBarWidth, task_panel.Parent.Size.Height);

					task_panel.Parent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					// Keeps the header's Description column one pixel wider than the row's
					// background panel whenever that panel resizes.
					task_panel.Resize += new EventHandler(OnTaskPanelResize);
				}

				// Description is rich text box
				Control description_box = (Control)cells[2];
				if (description_box is RichTextBox)
				{
					if (isVerticalScrollVisible)
						description_box.Width += width_to_add;

					if (isVerticalScroll)
						description_box.Size = new Size(description_box.Size.Width - scrollBarWidth, description_box.Size.Height);

					description_box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				}
			}
		}

		private void OnTaskPanelResize(object sender, EventArgs e)
		{
			HeaderListView.Columns[1].Width = ((Panel)sender).Size.Width + 1;
		}

		/// <summary>
		/// Creates a borderless, read-only, multiline box docked to fill its parent; the location
		/// and size given take effect only when a caller later sets Dock to None, as the
		/// description box does.
		/// </summary>
		private RichTextBox CreateTextBox(Point cell_location, Size cell_size, String cell_text)
		{
			RichTextBox rtf = new RichTextBox();
			rtf.Enabled = true;
			rtf.ReadOnly = true;
			rtf.BackColor = masterColor;
			rtf.Multiline = true;
			rtf.BorderStyle = BorderStyle.None;
			rtf.Dock = DockStyle.Fill;
			rtf.Text = cell_text;

			rtf.Location = cell_location;
			rtf.Size = cell_size;
			rtf.ScrollBars = RichTextBoxScrollBars.None;
			return rtf;
		}

		/// <summary>
		/// The outer panel shows borderColor through its padding, so the docked text box leaves a
		/// frame as thick as the padding; returns the text box and hands back the frame panel
		/// through border_panel.
		/// </summary>
		private RichTextBox CreateBorderedTextBox(Point cell_location, Size cell_size, Padding padding, String cell_text,
								out Panel border_panel)
		{
			border_panel = new Panel();
			border_panel.BackColor = borderColor;
			border_panel.BorderStyle = BorderStyle.None;
			border_panel.Location = cell_location;
			border_panel.Padding = padding;
			border_panel.Size = cell_size;

			RichTextBox rtf = CreateTextBox(new Point(0, 0), border_panel.ClientSize, cell_text);
			border_panel.Controls.Add(rtf);

			return rtf;
		}

		/// <summary>
		/// Walks the rows from last to first and recolors every cell of each row whose project
		/// panel is the same object as the last row's, that is, the most recently finished project
		/// group, since all rows of a group share one project panel.
		/// </summary>
		private void HighlightRows(ArrayList host_and_ddl_rows)
		{
			for (int j = host_and_ddl_rows.Count - 1; j >= 0; j--)
			{
				for (int i = 0; i < ((ArrayList)host_and_ddl_rows[j]).Count; i++)
					// Checking if a row belongs to the last project group
					if (((ArrayList)host_and_ddl_rows[j])[0] == ((ArrayList)host_and_ddl_rows[host_and_ddl_rows.Count - 1])[0] &&
					((ArrayList)host_and_ddl_rows[j])[i] != null)
					{
						// Highlighting cell
						Control con = (Control)((ArrayList)host_and_ddl_rows[j])[i];
						// Controls without children get the color directly; the bordered project
						// panel has its inner text box recolored so its border stays; the icon
						// background panel, whose first child is a PictureBox, is recolored
						// itself.
						if (con.Controls.Count == 0)
							con.BackColor = diffColor;
						else if (con.Controls[0] is RichTextBox)
							con.Controls[0].BackColor = diffColor;
						else con.BackColor = diffColor;
					}
			}
		}

		/// <summary>
		/// Creates the header list view with two columns
		/// </summary>
		/// <param name="current_x"></param>
		/// <param name="current_y"></param>
		/// <param name="column_number"></param>
		/// <returns></returns>
		private ListView CreateHeader(ref int current_x, ref int current_y, ref int column_number)
		{
			// Consumes the Project column width and advances column_number to 1 for the caller.
			ColumnHeader cd = new ColumnHeader();
			cd.Width = columnWidths[column_number++];
			cd.Text = "Project";

			// Description column spans the type and description columns
			ColumnHeader ct = new ColumnHeader();
			// With the default widths this header is 30 + 300 = 330 pixels wide.
			ct.Width = columnWidths[column_number] + columnWidths[column_number + 1];
			ct.Text = "Description";

			// Create header
			ListView lw = new ListView();
			lw.BorderStyle = System.Windows.Forms.BorderStyle.None;
			lw.Columns.AddRange(new ColumnHeader[] { cd, ct });
			lw.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			// Disabled and not scrollable, so it acts only as a static column caption.
			lw.Enabled = false;
			lw.Location = new Point(1, 1);
			lw.Scrollable = false;
			lw.TabIndex = 1;
			lw.UseCompatibleStateImageBehavior = false;
			lw.View = View.Details;
			lw.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lw.BackColor = backgroundColor;
			return lw;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets data table
		/// </summary>
		public DataTable DataSource
		{
			get
			{
				return dataTable;
			}
			set
			{
				// Cleaning workspace
				while (Controls.Count > 0)
					Controls[0].Dispose();
				// Disposing a control removes it from Controls, which is what ends the loop above.
				Controls.Clear();
				// Rebuilt from scratch; AdjustForScrollbar and HighlightRows read the rows stored
				// here.
				rowCells = new ArrayList();

				// Storing linked datasource
				dataTable = value;

				// Read only once rowCells is non-empty, so the first row never touches it.
				DataRow prev_row = null;
				// Total table width
				int table_width = 0;
				// Calculatinig total table width
				for (int i = 0; i < columnWidths.Length; i++)
					table_width += columnWidths[i];

				// Row and column offsets
				int current_y = -1;
				// Starting at -1 makes each cell overlap its neighbor by one pixel, so adjacent
				// 1-pixel borders merge into a single line.
				int current_x = -1;
				int tab_index = 1;

				int value_column = 0;

				lineHeight = 17;
				ListView lw = CreateHeader(ref current_x, ref current_y, ref value_column);
				// Adding list view to the panel
				Controls.Add(lw);
				// Update global list
				HeaderListView = lw;
				current_x += columnWidths[value_column++];

				// Table panel
				RowsPanel = new System.Windows.Forms.Panel();
				RowsPanel.Enabled = true;
				RowsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				// Sits under the 17-pixel header; the header ListView is later sized to cover the
				// whole table and is sent behind this panel.
				RowsPanel.Location = new Point(0, headerHeight);
				RowsPanel.Size = new Size(ClientSize.Width, ClientSize.Height);
				RowsPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
				RowsPanel.BackColor = backgroundColor;
				RowsPanel.TabIndex = 0;
				this.Controls.Add(RowsPanel);

				// Sending header to back - behind the table
				lw.SendToBack();

				// Whether current project group holds only informational rows
				bool is_host_row = true;
				ArrayList row_cells = null;

				lineHeight = 34;
				// Creating table
				current_y = -1;
				// Columns read per row: Project (an EnvDTE.Project or a string), Type (a boxed int
				// used as an image index), Description (a string) and Action (a boxed int); a
				// value of any other type makes the casts throw.
				foreach (DataRow row in dataTable.Rows)
				{
					current_x = -1;
					int column_number = 0;

					// Storing new row container
					ArrayList prev_row_cells = row_cells;
					// Five null slots, one per configured column, filled in as the cells are
					// created.
					row_cells = new ArrayList(new Control[columnWidths.Length]);
					Panel project_panel;
					// A new project group starts on the first row, or when Project differs by
					// Object.Equals from the previous row's value.
					if (rowCells.Count == 0
						|| !Object.Equals(row[columnNames[column_number]], prev_row[columnNames[column_number]]))
					{
						if (rowCells.Count > 0 && prev_row_cells != null)
						{
							current_y = current_y + groupSpacing;
							// A finished group that contained a nonzero severity is highlighted
							// before the next group's cell is created.
							if (!is_host_row)
							{
								HighlightRows(rowCells);
								is_host_row = true;
							}
						}

						String cell_str = "";
						object project_cell = row[columnNames[column_number]];
						// A project object shows its Name, a string shows itself, and any other
						// value leaves the cell blank.
						EnvDTE.Project project = project_cell as EnvDTE.Project;
						if (project != null)
							cell_str = project.Name;
						else if (project_cell is String)
							cell_str = project_cell as String;

						// Creating project cell
						RichTextBox rtf = CreateBorderedTextBox(new Point(current_x, current_y), new Size(columnWidths[column_number] + 1,
							lineHeight + 1), new Padding(1, 1, 1, 1), cell_str, out project_panel);

						rtf.TabIndex = tab_index++;
						RowsPanel.Controls.Add(project_panel);
					}
					else
					{
						// Same project as the previous row, so its cell is reused and stretched by
						// one line; all rows of a group therefore reference one panel object.
						project_panel = (Panel)prev_row_cells[column_number];
						project_panel.Height += lineHeight;
					}

					row_cells[column_number] = project_panel;

					current_x += columnWidths[column_number];
					column_number++;

					// Border
					Panel sqlBorderPanel = new Panel();
					sqlBorderPanel.BackColor = borderColor;
					sqlBorderPanel.BorderStyle = BorderStyle.None;
					// Type and Description share one bordered panel; with the default widths it
					// starts at x = 149 and is 331 by 35 pixels.
					sqlBorderPanel.Location = new Point(current_x, current_y);
					sqlBorderPanel.Padding = new Padding(1);
					sqlBorderPanel.Size = new Size(columnWidths[column_number] + columnWidths[column_number + 1] + 1,
						lineHeight + 1);
					RowsPanel.Controls.Add(sqlBorderPanel);

					// Background
					Panel background = new Panel();
					background.Location = new Point(0, 0);
					background.Size = sqlBorderPanel.ClientSize;
					background.Dock = System.Windows.Forms.DockStyle.Fill;
					background.BorderStyle = System.Windows.Forms.BorderStyle.None;
					background.BackColor = masterColor;

					sqlBorderPanel.Controls.Add(background);

					// Creating icon

					PictureBox icon = new PictureBox();
					icon.Enabled = true;
					icon.Size = new Size(16, 16);
					// Centers the icon in the 30-pixel Type column: (30 - 16) / 2 = 7.
					icon.Location = new Point((columnWidths[column_number] - icon.Height) / 2, 2);


					int imageIndex = (int)row[columnNames[column_number]];
					bool flag = imageIndex == 0;
					// Any nonzero severity clears is_host_row for the current group; a zero leaves
					// it as it was.
					is_host_row = (!flag) ? flag : is_host_row;
					icon.Image = imageList.Images[imageIndex];

					background.Controls.Add(icon);

					row_cells[column_number] = background;

					current_x += columnWidths[column_number];
					column_number++;

					// The description text starts right after the icon column, inside the
					// background panel.
					Point descriptionPos = new Point(columnWidths[column_number - 1], 1);
					Size descriptionSize = new Size(columnWidths[column_number], background.ClientSize.Height);
					RichTextBox descriptionBox = CreateTextBox(descriptionPos, descriptionSize,
						(String)row[columnNames[column_number]]);
					// Undocking lets the explicit location and size from CreateTextBox apply.
					descriptionBox.Dock = System.Windows.Forms.DockStyle.None;
					descriptionBox.TabIndex = tab_index++;

					background.Controls.Add(descriptionBox);
					row_cells[column_number] = descriptionBox;
					current_x += columnWidths[column_number];
					column_number++;

					if ((int)row["Action"] != 0)
					{
						Button taskButton = new Button();
						// Skips the zero-width Checked slot, so the button lands in slot 4; with
						// the default widths it sits at x = 479 + (50 - 40) / 2 = 484, and 7
						// pixels below the row top.
						column_number++;
						taskButton.Enabled = true;
						taskButton.Size = new Size(40, 20);
						taskButton.Location = new Point(
							current_x + ((columnWidths[column_number] - taskButton.Width) / 2),
							current_y + ((lineHeight - taskButton.Height) / 2));
						taskButton.Text = "Fix";
						taskButton.TabIndex = tab_index++;
						// Handlers receive the button as sender and can read the source DataRow
						// from its Tag.
						taskButton.Tag = row;
						taskButton.Click += new System.EventHandler(OnFixButtonClick);
						RowsPanel.Controls.Add(taskButton);
						row_cells[column_number] = taskButton;
						current_x += columnWidths[column_number];
						column_number++;
					}

					prev_row = row;
					this.rowCells.Add((object)row_cells);

					current_y = current_y + lineHeight;
				}
				// The last group has no following row to trigger its highlight, so it is checked
				// here.
				if (!is_host_row)
				{
					HighlightRows(rowCells);
					is_host_row = true;
				}
				// Defining table size
				int table_len = current_y + 1;

				// Setting table size
				lw.Height = table_len + headerHeight;
				lw.Width = table_width;
				// For n rows current_y ends at 34n - 1, so the table is 34n pixels high, e.g. 102
				// for three rows; the width is the 530-pixel sum of the column widths.
				RowsPanel.Height = table_len;
				RowsPanel.Width = table_width;

				// Adding some space for borders
				if (BorderStyle != BorderStyle.FixedSingle)
					Size = Size + new Size(3, 3);

				// Size grows by 3 pixels only on the first assignment, because the style check
				// above fails once FixedSingle is set.
				BorderStyle = BorderStyle.FixedSingle;
			}
		}

		#endregion

		#region Event handling

		public void AddFixHandler(EventHandler handler)
		{
			// Combine lets the same handler be added more than once, and each copy is invoked.
			fixHandlers = (EventHandler)Delegate.Combine(fixHandlers, handler);
		}

		public void RemoveFixHandler(EventHandler handler)
		{
			// Delegate.Remove drops only the last matching registration.
			fixHandlers = (EventHandler)Delegate.Remove(fixHandlers, handler);
		}

		private void OnFixButtonClick(object sender, EventArgs e)
		{
			// Forwards the clicked button and the event arguments unchanged to the registered
			// handlers.
			fixHandlers(sender, e);
		}

		#endregion
	}
}
