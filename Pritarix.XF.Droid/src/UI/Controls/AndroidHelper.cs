/*
 * Holds static Android state for the controls, and a click listener that handles the toolbar back
 * button by inspecting the Xamarin.Forms navigation of CurrentApp's main page. The listener relies
 * on CurrentApp being set before a click; while it is null, clicks do nothing.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Pritarix.XF.UI.Controls;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Pritarix.XF.Droid.UI.Controls
{
    public static class AndroidHelper
    {
        public static Android.App.Activity contextActivity { set; get; }

        public static BackButtonClickListener OnClickListener { get; set; }

        public static Xamarin.Forms.Application CurrentApp { get; set; } = null;

        public static int ToolBarId { get; set; }

        /// <summary>
        /// When no modal page is open and the navigation stack holds pages, the top page decides. A
        /// ContentPageExtended with a CustomBackButtonAction runs that action; any other page is
        /// popped. When modal pages are open, only the top modal is popped. When both stacks are
        /// empty, nothing happens.
        /// </summary>
        public class BackButtonClickListener : Java.Lang.Object, View.IOnClickListener
        {
            public void OnClick(View view)
            {
                if(CurrentApp != null)
                { 
                    if(CurrentApp.MainPage.Navigation.ModalStack.Count == 0 && CurrentApp.MainPage.Navigation.NavigationStack.Count > 0)
                    {
                        ContentPageExtended contentPageExtended = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as ContentPageExtended;

                        if(contentPageExtended != null)
                        {
                            if (contentPageExtended != null && contentPageExtended.CustomBackButtonAction != null)
                            {
                                if (contentPageExtended != null)
                                {
                                    contentPageExtended.CustomBackButtonAction();
                                    return;
                                }
                            }
                            else
                            {
                                CurrentApp.MainPage.Navigation.PopAsync();
                                return;
                            }
                        }
                        else
                        {
                            // A top page that is not a ContentPageExtended always gets the plain
                            // pop.
                            CurrentApp.MainPage.Navigation.PopAsync();
                            return;
                        }
                    }
                    else if(CurrentApp.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        // Only the topmost modal page is popped; the navigation stack beneath it
                        // is left as is.
                        CurrentApp.MainPage.Navigation.PopModalAsync();
                    }
                }
            }
        }
    }
}
