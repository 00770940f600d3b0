/*
 * Watches WMI for logical disk instances appearing, disappearing or changing, and turns each
 * notification into a StorageMediumChanged event. The constructor builds the watcher once, Start
 * and Stop begin and end delivery, and Dispose detaches the handler and releases the watcher. The
 * class is exported for MEF composition.
 */
using System;
using System.ComponentModel.Composition;
using System.Management;
using JaldeMex.Installer.Logging;

namespace JaldeMex.Installer.Engine.SourceHandler
{
  [Export]
  public class DrivesDetector : IDisposable
  {
      public event EventHandler<StorageMediumEventArgs> StorageMediumChanged;

      #region Private fields

      private ManagementEventWatcher _dvdDriveEventWatcher;
      private bool _isDisposed;

      #endregion
      #region Class Constructors

      public DrivesDetector()
      {
        PrepareWatchDvdDrives();
      }

      #endregion

      /// <summary>
      /// Relies on the constructor having built the watcher; if preparation failed and logged an
      /// error, the field is still null here.
      /// </summary>
      public void Start()
      {
          _dvdDriveEventWatcher.Start();
      }

      public void Stop()
      {
          _dvdDriveEventWatcher.Stop();
      }
      #region Class Methods

      private bool PrepareWatchDvdDrives()
      {
          // A watcher that is already built is reused, so repeated calls create no second
          // subscription.
          if (_dvdDriveEventWatcher != null)
          {
              return true;
          }

          try
          {
              // WMI polls every 3 seconds for any instance operation on Win32_LogicalDisk whose
              // drive type is not 0, 1 or 4.
              var driveEventQuery = new WqlEventQuery
              {
                  EventClassName = "__InstanceOperationEvent",
                  WithinInterval = new TimeSpan(0, 0, 3),
                  Condition = @"TargetInstance ISA 'Win32_LogicalDisk' and TargetInstance.DriveType != 0 " +
                              "and TargetInstance.DriveType != 1 and TargetInstance.DriveType != 4"
              };

              var connectOptions = new ConnectionOptions
              {
                  EnablePrivileges = true,
                  Authority = null,
                  Authentication = AuthenticationLevel.Default,
              };

              var scope = new ManagementScope(@"\root\CIMV2", connectOptions);
              _dvdDriveEventWatcher = new ManagementEventWatcher(scope, driveEventQuery);
              _dvdDriveEventWatcher.EventArrived += DVDDrive_Event;
          }
          catch (Exception exception)
          {
              // Failures are logged and reported as false, leaving the watcher unset.
              UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
              return false;
          }

          return true;
      }

      private void DVDDrive_Event(object sender, EventArrivedEventArgs e)
      {
          // Nothing is computed when no handler is subscribed.
          if (StorageMediumChanged != null)
          {
              var eventClassPath = e.NewEvent.ClassPath.ClassName;
              var mediumEvent = StorageMediumEventArgs.StorageMediumEvent.None;

              // Creation maps to Inserted and deletion to Removed; any other event class, such as
              // a modification, stays None but is still raised.
              switch (eventClassPath)
              {
                  case "__InstanceCreationEvent":
                      mediumEvent = StorageMediumEventArgs.StorageMediumEvent.Inserted;
                      break;
                  case "__InstanceDeletionEvent":
                      mediumEvent = StorageMediumEventArgs.StorageMediumEvent.Removed;
                      break;
              }

              // The sender passed on is the WMI watcher, not this DrivesDetector.
              StorageMediumChanged(sender, new StorageMediumEventArgs(mediumEvent));
          }
      }

      #endregion
      #region Dispose

      private static void ReleaseUnmanagedResources()
      {
      }

      protected virtual void Dispose(bool disposing)
      {
          ReleaseUnmanagedResources();
          // The flag makes a second Dispose skip unsubscribing and disposing the watcher again.
          if (disposing && !_isDisposed)
          {
              _isDisposed = true;
              if (_dvdDriveEventWatcher != null)
              {
                  _dvdDriveEventWatcher.EventArrived -= DVDDrive_Event;
                  _dvdDriveEventWatcher.Dispose();
              }
          }
      }

      public void Dispose()
      {
          Dispose(true);
          GC.SuppressFinalize(this);
      }

      #endregion
  }
}
