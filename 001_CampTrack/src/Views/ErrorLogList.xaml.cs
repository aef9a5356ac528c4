/*
 * Shows the error log as a list, newest entry first. Each time the page appears it reads the log
 * lines off the UI thread and splits each at its first ": " into a date and a message. Lines
 * without that separator are joined to the entry before them. Tapping an entry opens an
 * ErrorLogItem page bound to it.
 */
using CampTrack.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorLogList : ContentPage
    {
        public ErrorLogList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            List<String> msgList = new List<string>();
            await Task.Run(() =>
            {
                msgList = DependencyService.Get<IFileHelper>().ReadLog();
            });

            List<ErrorLogVM> vmList = new List<ErrorLogVM>();
            // A null result from ReadLog is treated as an empty log, so the list is simply empty.
            if (msgList == null)
            {
                msgList = new List<string>();
            }
            foreach (string msg in msgList)
            {
                string dt = string.Empty;
                string m = string.Empty;
                int i = msg.IndexOf(": ");
                if (i == -1)
                {
                    // The previous entry sits at index 0 because entries are inserted at the
                    // front. A line before any entry becomes its own entry with an empty date.
                    if (vmList.Count > 0)
                    {
                        var vmTmp = vmList[0];
                        vmTmp.Message += Environment.NewLine + msg;
                        continue;
                    }
                    m = msg;    
                }
                else
                {
                    // For "Boot: disk full", i is 4, so dt is "Boot" and m is "disk full".
                    dt = msg.Substring(0, i);
                    m = msg.Substring(i + 2);
                }
                var vm = new ErrorLogVM(dt, m);
                vmList.Insert(0, vm);
            }
            listView.ItemsSource = vmList;
            this.BindingContext = new MenuModel((App)App.Current);
            await Task.Yield();
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection, as when the selection is cleared, opens nothing.
            if (e.SelectedItem != null)
            {
                var selectedItem = (ErrorLogVM)e.SelectedItem;
                ErrorLogItem itemPage = new ErrorLogItem
                {
                    BindingContext = selectedItem
                };

                await Navigation.PushAsync(itemPage);
            }
        }
    }
}
