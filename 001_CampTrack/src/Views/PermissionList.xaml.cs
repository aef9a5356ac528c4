/*
 * Shows the active permissions in a list and opens a detail page for the one the user taps. Each
 * time the page appears it reloads the permissions, turns each into a display row that adds a
 * readable level name, and resets the binding context. Tapping a row copies it back into a plain
 * Permission and pushes an editor page bound to it.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionList : ContentPage
    {
        public PermissionList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Blocks until the database query returns the active permissions.
            var results = App.Database.GetPermissionList(FetchType.Active).Result;

            List<PermissionJoin> joins = new List<PermissionJoin>();
            // Enum.GetValues and Enum.GetNames both list members in value order, so the same index
            // pairs a numeric value with its name.
            var tmp1 = ((int[])Enum.GetValues(typeof(UserType))).ToList();
            var tmp2 = Enum.GetNames(typeof(UserType)).ToList();
            for (int i = 0; i < tmp2.Count; i++)
            {
                tmp2[i] = tmp2[i].Replace("_", " ");
            }
            foreach (Permission p in results)
            {
                PermissionJoin join = new PermissionJoin();
                join.Id = p.Id.Replace("_", " ");
                join.LevelRequired = p.LevelRequired;
                // Finds the level's position among the enum values and takes the name at that
                // position, so the second value maps to the second name.
                join.LevelName = tmp2[tmp1.IndexOf(p.LevelRequired)];
                join.LastUpdateTime = p.LastUpdateTime;
                join.LastUpdateUser = p.LastUpdateUser;
                join.ServerUpdateTime = p.ServerUpdateTime;
                joins.Add(join);
            }

            listView.ItemsSource = joins;
            BindingContext = new MenuModel(Application.Current as App);
            await System.Threading.Tasks.Task.Yield();
        }

        private async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var selected = (PermissionJoin)e.SelectedItem;
                // Builds a plain Permission from the row because the editor's view model takes a
                // Permission, not a display row.
                Permission permission = new Permission
                {
                    Id = selected.Id,
                    LevelRequired = selected.LevelRequired,
                    LastUpdateTime = selected.LastUpdateTime,
                    LastUpdateUser = selected.LastUpdateUser,
                    ServerUpdateTime = selected.ServerUpdateTime,
                };
                await Navigation.PushAsync(
                    new PermissionItem
                    {
                        BindingContext = new PermissionVM(permission)
                    }
                );
            }
        }
    }
    /// <summary>
    /// Display row that adds the readable level name to a permission.
    /// </summary>
    class PermissionJoin : Permission
    {
        public string LevelName { get; set; }
    }
}
