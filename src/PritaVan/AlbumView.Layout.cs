/*
 * Lays out and maintains the thumbnail grid of an album view, where each item panel lives in
 * itemPanel and itemPanel sits inside thumbnailHost. LayoutItems sizes the grid and the scroll
 * bar, then ArrangeControls places the panels in itemPanel's child order. SyncControls keeps that
 * order matched to item positions when the album has changes. The other helpers use the same child
 * order to find neighbours, selected ranges and drop targets, and they also handle tooltips,
 * rotation, clearing and camera import.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan
{
	//--------

	internal partial class AlbumView : UserControl, IAlbumView
	{
		private void LayoutItems()
		{
			Size cellSize=new Size(thumbnailSize.Width+CellMargin.Width,
							 thumbnailSize.Height+CellMargin.Height);
			int width=thumbnailHost.Width-scrollBar.Width;
			int count=CurrentAlbum.Count;
			if (LayoutState!=null)
				{
				int height=GridLayout.ComputeGridHeight(count,cellSize,width,CellMargin.Height);
				// If the grid fits without scrolling, the scroll bar's strip is given back to the
				// grid and the height is recomputed for the wider row.
				if (height<thumbnailHost.Height)
				  {
					width+=scrollBar.Width;
					height=GridLayout.ComputeGridHeight(count,cellSize,width,CellMargin.Height);
					scrollBar.Visible=false;
				  }
				if (height>thumbnailHost.Height)
				  {
					scrollBar.ViewportSize=thumbnailHost.Height-thumbnailHost.Height/5;
					// One step is a two-hundredth of the grid height, and at least 1.
					scrollBar.SmallChange=Math.Max(1,height/200);
					// With a host 500 high, the viewport is 400; a grid 1200 high then gives a
					// SmallChange of 6 and a Maximum of 1100.
					scrollBar.Maximum=height-(thumbnailHost.Height-scrollBar.ViewportSize);
				    scrollBar.Visible=true;
					scrollBar.Refresh();
				  }
				else
					scrollBar.Reset();

				// The item panel takes the grid's full height so the scroll bar can move it inside
				// thumbnailHost.
				itemPanel.Size=new Size(width,height);
				ArrangeControls(cellSize);
			}
		}

		//-------
 
		private void ArrangeControls(Size cellSize)
		{
			// Panels are placed row by row, starting half a margin in from the corner. With a 10
			// margin, a 110 cell and 3 columns, the x positions are 5, 115 and 225, and the fourth
			// panel starts the next row.
			int left=CellMargin.Width/2;
			int top=CellMargin.Height/2;
			int column=0;
			foreach (Control control in itemPanel.Controls)
			  { 
				if (column==GridLayout.Columns) 
				  {
					top+=cellSize.Height;
					left=CellMargin.Width/2;
					column=0;
				  }
				control.Location=new Point(left,top);
				left+=cellSize.Width;
				column++;
			  }
		}

		//-------

		internal void SyncControls()
		{
			// Nothing is rebuilt unless the album reports changes.
			if (CurrentAlbum.HasChanges)		
				{
				itemPanel.SuspendLayout();
				ThumbnailPanel 	panel;
				bool missing;
				foreach (PhotoFile item in CurrentAlbum.Items)
				  {
					missing=true;
					// This is a linear search per item, so the whole pass costs items times
					// panels. It only adds panels for items that have none; existing panels are
					// left as they are.
					foreach (Control control in itemPanel.Controls)
					  {
						panel=control as ThumbnailPanel;
						if ((panel!=null) && (panel.Item==item))
						  {
							missing=false;
							if (missing==false) break;
						  }
					  }
					if (missing)
					  { 
						panel=new ThumbnailPanel();
						panel.Initialize(item,ThumbnailSizeSetting,this);
						panel.TryLoadImage(thumbnailSize.Width);
						itemPanel.Controls.Add(panel);
						// The child index follows the item's position, so ArrangeControls lays the
						// new panel out in album order.
						itemPanel.Controls.SetChildIndex(panel,item.Position);
					  }
				 }
				CurrentAlbum.RenumberItems(0);
				itemPanel.ResumeLayout(true);
			}
		}

		//---------------------
		
		internal void TryGetNeighbourItem(PhotoFile item, bool forward, out PhotoFile result)
		{
			ThumbnailPanel	control=FindItem(item);
			result=null;

			int index;
			// The index is a child index in itemPanel, so the neighbour follows the grid order.
			// The result stays null if there is no neighbour or the child is not a ThumbnailPanel.
			if (TryGetNeighbourIndex(control,forward, out index))
			  {
				ThumbnailPanel panel=itemPanel.Controls[index] as ThumbnailPanel;
				if (panel!=null)
					result=panel.Item;
			}
		}

		//--------

		internal void HideTileButtons()
		{
			// Drops every tooltip registration before hiding the buttons on each tile.
			HoverToolTip.RemoveAll();
			foreach (Control control in itemPanel.Controls)
			  {
				ThumbnailPanel panel=control as ThumbnailPanel;
				if (panel!=null)
					panel.HideButtons();
			  }
		}

		//--------

		internal void UpdateToolTip(ThumbnailPanel control, bool show)
		{
			if (control!=null)
			  {
				if (show)
				  { 
				    HoverToolTip.SetToolTip(control,control.InfoText);
					// SetToolTip registers the hover text, and Show displays it at once at
					// ToolTipLocation.
					HoverToolTip.Show(control.InfoText,control,ToolTipLocation);	
				  }
				else
					HoverToolTip.Hide(control);
			  }
		}

		//--------

		internal void FocusActiveView()
		{
			// The viewer opens only when exactly one item is selected and its panel is still
			// alive.
			if (SelectedCount==1)
			   if (SelectedItem!=null)
					if (SelectedItem.IsDisposed==false)
					  {
						SelectedItem.Focus();
						// Blocks the UI thread for 200 ms between focusing and showing the viewer.
						Thread.Sleep(200);
						SelectedItem.ShowViewer();
					}
		}

		//------

		internal static void RotateItem(ThumbnailPanel control, bool clockwise)
		{
			PhotoFile 		item = control.Item;
			AlbumView 		view = control.Parent as AlbumView;
			Cursor 			cursor = control.Cursor;
			try 
			  {
				// The finally block restores the cursor even if the rotation throws. In that case
				// the state reset and the log entry are skipped.
				control.Cursor=Cursors.WaitCursor;
				if (clockwise)
					item.RotateClockwise(view);
				else
				 	item.RotateCounterClockwise(view);
				item.State=ItemState.Idle;
				CacheManager.WriteLogEntry(LogLevel.Advise,string.Format(ResourceStrings.LookupString(15756),item.FileName));
			}
			finally 
			  {
				control.Cursor=cursor;
			}
		}

		//------

		internal void ClearControls()
		{
			if (LayoutState==null)
				return;
			itemPanel.SuspendLayout();
			// The panels are copied first because disposing a control removes it from its parent's
			// collection, which would change the collection while it is being enumerated.
			Control[] controls=new Control[itemPanel.Controls.Count];
			itemPanel.Controls.CopyTo(controls,0);
			foreach (ThumbnailPanel panel in controls) 
			  {
				panel.Reset();
				panel.Dispose();
			  }
			itemPanel.Controls.Clear();
			itemPanel.ResumeLayout(true);
		}
	
		//------

		internal void ShowContextMenu(Point location)
		{
			contextMenu.Show(location);
		}

		//------

		internal void SetRefreshEnabled(bool run)
		{
			// Calls made while the timer is running are ignored, including their run value.
			if (refreshTimer.Enabled==false)
			  {
				ThumbnailsShown=run;
				CaptionsEnabled=false;
				refreshTimer.Interval=IdleTickInterval;
			    refreshTimer.Start();
		    }
		}

		//------

		private void CreateAlbum()
		{
			// The old album's items are cleared before it is replaced. The new album and RootNode
			// then point at each other.
			if (CurrentAlbum!=null)
				CurrentAlbum.ClearItems();
			CurrentAlbum=new AlbumItemList();
			CurrentAlbum.Attach(this);
			CurrentAlbum.Settings.Key=ResourceStrings.LookupString(6216);
			RootNode.Tag=CurrentAlbum;
			CurrentAlbum.Node=RootNode;
		}

		//------

		private bool TryFindSelectedRange(ThumbnailPanel control, ref int first, ref int last)
		{
			int index=itemPanel.Controls.IndexOf(control);
			int previous=-1;
			int next=-1;

			// previous ends as the nearest selected panel before the control and next as the first
			// selected one after it, with -1 meaning none. With selections at 1, 3 and 7 and the
			// control at 5, these are 3 and 7.
			for (int i=0;i<itemPanel.Controls.Count;i++)
			  {
				ThumbnailPanel panel=itemPanel.Controls[i] as ThumbnailPanel;
				if (panel!=null)
				  {
					if (i<index && panel.IsSelected)
						previous=i;

					if (i>index && next<0)
					   if (panel.IsSelected)
						  {
							next=i;
							break;
						  }
				  }
			}

			return PhotoImporter.ClampRange(index,ref first,ref last,previous,next);
		}

		//------

		private ThumbnailPanel FindControlAt(Point point)
		{
			Boolean found=false;
			Rectangle bounds;
			ThumbnailPanel result=null;

			if (itemPanel.Controls.Count>0)
			  {
				// The last panel is the default, so a point past every tile drops after it. With
				// no panels, the result is null and DropSide is left unchanged.
				result=itemPanel.Controls[itemPanel.Controls.Count-1] as ThumbnailPanel;
				point=itemPanel.PointToClient(point);
				found=false;
				foreach (Control control in itemPanel.Controls)
				  { 
					bounds=control.Bounds;
					// Growing each tile by 4 pixels lets points in the gaps between tiles still
					// hit a tile.
					bounds.Inflate(4,4);
					if (bounds.Contains(point))
					  {
						result=control as ThumbnailPanel;
						// The left half of a tile drops before it, and the right half drops after
						// it.
						if (point.X<control.Bounds.X+control.Width/2)
							DropSide=DropPosition.Before;
						else 
							DropSide=DropPosition.After;
						found=true;
						if (found) break;
					  }
				}		

				if (found==false)
					DropSide=DropPosition.After;
			  }

			return result;
		}

		//------

		private void ImportFromCamera()
		{
			StringCollection files=PhotoImporter.PickCameraFiles(Owner);
			if (files.Count>0)
			  {
				// The limit flag is set when the pick reaches the maximum photo count, and the
				// files are still passed on for import.
				IsLimitReached=files.Count>=Program.MaxPhotoCount;
				Owner.ImportPaths(files);
			  }
		}

	}//class
}//namespace
