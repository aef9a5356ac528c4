/*
 * Shared base for view models: it raises property-change events and exposes Save, Cancel, Delete
 * and Other commands. The constructor binds each command to a private wrapper. The wrapper ignores
 * the press while IsBusy is set, runs the matching virtual Process method, logs and shows any
 * exception through App.LogMsg and Utilities.DisplayOk, and clears IsBusy in a finally block.
 * Derived classes override ProcessSave, ProcessDelete, ProcessOther or ProcessCancel to supply
 * behavior; only ProcessCancel has a non-empty default body.
 */
using System;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Input;
using CampTrack.Models;
using CampTrack.Common;

namespace CampTrack.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Constructor
        public BaseViewModel()
        {
            // get the delegate commands wired up
            SaveCommand = new Command(Save);
            OtherCommand = new Command(Other);
            DeleteCommand = new Command(Delete);
            CancelCommand = new Command(Cancel);
        }
        #endregion

        #region Notifications
        public bool IsBusy { get; set; }

        public bool NotBusy
        {
            get
            { return !IsBusy; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call this with no argument. The handler is copied to a local so the null test and
        /// the call see the same delegate.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Public way to raise a change for an explicitly named property; derived classes use it
        /// for auto-properties that raise nothing themselves.
        /// </summary>
        public void ViewChanged(string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Commands

        public ICommand SaveCommand { get; private set; }
        private void Save()
        {
            if (IsBusy) return;  // block multiple presses
            IsBusy = true;
            try
            {
                ProcessSave();
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                // Cleared in finally so that an exception thrown by the Process method does not
                // leave every later press ignored.
                IsBusy = false;
            }
        }

        public virtual void ProcessSave()
        {
        }

        public ICommand CancelCommand { get; private set; }
        private void Cancel()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                ProcessCancel();
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public virtual void ProcessCancel()
        {
            // The default cancel leaves the current page through Utilities.PopAsync; an override
            // replaces this unless it calls the base method.
            Utilities.PopAsync();
        }

        public ICommand DeleteCommand { get; private set; }
        private void Delete()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                ProcessDelete();
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public virtual void ProcessDelete()
        {
        }

        public ICommand OtherCommand { get; private set; }
        private void Other()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
               ProcessOther();
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public virtual void ProcessOther()
        {
        }
        #endregion
    }
}
