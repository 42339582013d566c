using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using GalriLix;

namespace PritaVan
{
  internal partial class AlbumView : UserControl, IAlbumView
  {
    /// <summary>
    /// Returns true only when the dialog ends with KeepRunning set. Nothing runs when
    /// IsUploadCancelled is already true.
    /// </summary>
    private bool RunUploadWorker()
    {
      BackgroundWorker worker;
      AboutForm about;
      string caption;
      bool completed = false;

      if(IsUploadCancelled == false)
      {
        ProgressDialog dialog = new ProgressDialog(CurrentAlbum.Settings.Caption);

        worker = new BackgroundWorker();
        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDialogWorkerCompleted);
        worker.DoWork += new DoWorkEventHandler(CurrentAlbum.ProcessInBackground);
        worker.RunWorkerAsync(dialog);

        // This is modal and returns once OnDialogWorkerCompleted closes the dialog or the user
        // closes it.
        dialog.ShowDialog(this);

        if(dialog.IsCancelRequested == true)
        {
          CacheManager.WriteLogEntry(LogLevel.Warning, String.Format(ResourceStrings.LookupString(15146), CurrentAlbum.Settings.Caption));
        }
        else if(dialog.KeepRunning == true)
        {
          about = new AboutForm(CurrentAlbum);

          Owner.ReduceCount();
          about.ShowDialog(this);
          AccumulatedOffset = 0;
          completed = true;
        }
        else if(dialog.IsPaused == true)
        {
          caption = ResourceStrings.LookupString(15206);
          // The paused flag is cleared before the error is shown. The dialog's own caption
          // replaces the default caption when it has one.
          dialog.IsPaused = false;

          if(String.IsNullOrEmpty(dialog.Caption) == false)
          {
            caption = dialog.Caption;
          }

          Dialogs.ShowError(this, String.Format(ResourceStrings.LookupString(15502), caption), ResourceStrings.LookupString(15534));
        }
      }

      return(completed);
    }

    private void OnDialogWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // The dialog is closed only if the DoWork handler returned it as the Result. Any other
      // result leaves ShowDialog in RunUploadWorker blocked.
      Form dialog = e.Result as Form;

      if(dialog != null)
      {
        dialog.DialogResult = DialogResult.OK;
        dialog.Close();
      }
    }

    private void TryStartUpload()
    {
      if(UploadWorkerPool.ActiveCount == 0)
      {
        if(CurrentAlbum.IsIdle == false)
        {
          UploadWorkerPool.StartUploads(CurrentAlbum.GetReadyItems(), Program.GetPrimaryLimit(), Program.GetSecondaryLimit());
        }
      }
    }

    internal void OnUploadProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      BackgroundWorker worker;
      DUploadState state;

      if(InvokeRequired == true)
      {
        // Invoke is synchronous, so the worker thread waits here until the UI thread has handled
        // the report.
        Invoke(new ProgressChangedEventHandler(OnUploadProgressChanged), new object[] { sender, e });
        return;
      }

      // The UI-thread part of this handler runs under syncLock, the same lock ResetUploadState
      // takes.
      lock(syncLock)
      {
        worker = sender as BackgroundWorker;
        state  = e.UserState as DUploadState;

        if(worker != null)
        {
          if(worker.CancellationPending == true)
          {
            HandleCancelRequest(worker);
          }
          else if(state != null)
          {
            // A true result means the session reported Done.
            if(ProcessUploadState(worker, state) == true)
            {
              WaitForUploads();
            }
          }
        }
      }
    }

    private bool ProcessUploadState(BackgroundWorker worker, DUploadState state)
    {
      PhotoFile photoFile = state.Item;
      LogLevel level = LogLevel.Info;
      string info = "";
      bool done = false;

      switch(state.Session)
      {
      case UploadSession.Abort:
        if(progressDialog.IsCancelled == true)
        {
          info = HandleCancelRequest(worker);
        }
        break;

      case UploadSession.ItemUploaded:
        info = ResourceStrings.LookupString(15581);
        break;

      case UploadSession.Started:
        if(IsBusy == true)
        {
          BeginInvoke(new MethodInvoker(ShowUploadDialog));
        }
        break;

      case UploadSession.Done:
        done = true;
        break;

      case UploadSession.Uploading:
        // ItemsPerRow is raised by one for each Repost report.
        ItemsPerRow++;
        photoFile.Comment = String.Format(ResourceStrings.LookupString(15564), photoFile.FilePath);
        break;

      case UploadSession.Failed:
        info = String.Format(ResourceStrings.LookupString(15376), state.WorkerId, state.DoneCount, photoFile.FileName);
        level = LogLevel.Error;
        photoFile.State = ItemState.Pending;
        photoFile.Comment = info;
        break;

      case UploadSession.Cancelled:
      default:
        break;
      }

      if(String.IsNullOrEmpty(info) == false)
      {
        CacheManager.WriteLogEntry(level, info);
      }

      return(done);
    }

    /// <summary>
    /// Closes the upload dialog through PollUploadDialog, sets IsUploadCancelled and drops this
    /// worker from the pool. It returns the message text for the caller to log.
    /// </summary>
    private string HandleCancelRequest(BackgroundWorker worker)
    {
      string info = ResourceStrings.LookupString(15447);

      PollUploadDialog(true);
      IsUploadCancelled = true;
      UploadWorkerPool.RemoveWorker(worker);

      return(info);
    }

    internal void OnUploadWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      DUploadState state;
      PhotoFile photoFile;
      int workerId;
      bool reset;

      if(InvokeRequired == true)
      {
        Invoke(new RunWorkerCompletedEventHandler(OnUploadWorkerCompleted), new object[] { sender, e });
        return;
      }

      if(e.Cancelled == false)
      {
        // Reading Result on a worker that failed throws, so state is taken only when Error is
        // null. With no state, workerId stays 0 and reset stays true.
        state   = (e.Error == null) ? e.Result as DUploadState : null;
        workerId = 0;
        reset   = true;

        if(state != null)
        {
          workerId = state.WorkerId;
          // The upload state is reset only after a GotImage or Repost session, or when the worker
          // returned no usable state.
          reset = (state.Session == UploadSession.ItemUploaded);

          if(state.Session == UploadSession.Uploading)
          {
            photoFile = state.Item;

            if(photoFile != null)
            {
              if(String.IsNullOrEmpty(photoFile.Comment) == false)
              {
                Dialogs.ShowError(this, photoFile.Comment, ResourceStrings.LookupString(15486));
              }
            }
            reset = true;
          }
        }

        if(e.Error != null)
        {
          IsUploadCancelled = PollUploadDialog(true);
          CacheManager.LogException(String.Format(ResourceStrings.LookupString(15467), workerId), e.Error);
        }

        ResetUploadState(reset);
      }
    }

    private void ResetUploadState(bool reset)
    {
      if(reset == true)
      {
        if(IsBusy == true)
        {
          if(CurrentAlbum.IsIdle == true)
          {
            // IsBusy and IsIdle are tested again inside the lock because another progress or
            // completion handler may have changed them before the lock was taken.
            lock(syncLock)
            {
              if(IsBusy == true)
              {
                if(CurrentAlbum.IsIdle == true)
                {
                  PollUploadDialog(true);

                  progressDialog.Visible = false;
                  // This blocks the UI thread for 100 ms after hiding the progress dialog and
                  // before IsBusy is cleared.
                  Thread.Sleep(100);
                  IsBusy = false;

                  if(RunUploadWorker() == true)
                  {
                    Owner.UpdateMemoryLimit();
                  }
                }
              }
            }
          }
        }
      }
    }

    private void WaitForUploads()
    {
      if(IsBusy == true)
      {
        if(IsInitialized == true)
        {
          // Repeats until ProcessedCount reaches UploadedCount. If PollUploadDialog returns false,
          // all uploads are stopped with Abort and the loop is left.
          while(progressDialog.ProcessedCount < CurrentAlbum.UploadedCount)
          {
            if(PollUploadDialog(false) == false)
            {
              IsUploadCancelled = true;
              UploadWorkerPool.StopUploads(UploadSession.Abort, false);
              return;
            }
          }
        }
      }
    }

    internal void MarkSelectedRange(ThumbnailPanel panel)
    {
      ThumbnailPanel control;
      int first = -1;
      int last  = -1;

      // If no slot is found, nothing is selected.
      if(TryFindSelectedRange(panel, ref first, ref last) == true)
      {
        for(int i = 0; i < itemPanel.Controls.Count; i++)
        {
          control = (ThumbnailPanel)itemPanel.Controls[i];

          // Panels that are already selected are skipped, so no item is added to selectedItems
          // twice. The range covers first through last, inclusive.
          if(control.IsSelected == false)
          {
            if(i == first)
            {
              control.IsSelected = true;
              selectedItems.Add(control.Item);
            }
            else if((i > first) && (i <= last))
            {
              control.IsSelected = true;
              selectedItems.Add(control.Item);
            }
          }
        }
      }
    }

    internal void RefreshLayout()
    {
      if(IsFirstLoad == false)
      {
        if(LayoutState != null)
        {
          // Layout is suspended so that LayoutItems repositions all panels in one pass.
          itemPanel.SuspendLayout();

          LayoutItems();

          itemPanel.ResumeLayout(true);
          itemPanel.PerformLayout();
          itemPanel.Refresh();
        }
      }
    }
  }
}
