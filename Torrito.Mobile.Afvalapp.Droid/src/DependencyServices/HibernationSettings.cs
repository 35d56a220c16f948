/*
 * Asks Android whether the app's unused-app restrictions apply, and opens the system screen where
 * the user can change them. HibernationIsActive turns the AndroidX future into a task: it stores a
 * new completion source in a field, a runnable run on the main executor passes the status to
 * HandleRestrictions, and that method completes the source the field holds at that moment. Each
 * call to HibernationIsActive replaces the field.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using Google.Common.Util.Concurrent;
using Torrito.Mobile.Afvalapp.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Torrito.Mobile.Afvalapp.Droid.DependencyServices.HibernationSettings))]
namespace Torrito.Mobile.Afvalapp.Droid.DependencyServices
{
    public class HibernationSettings : IHibernationSettings
    {
        TaskCompletionSource<bool> _taskCompletionSource;

        public async Task<bool> HibernationIsActive()
        {
            _taskCompletionSource = new TaskCompletionSource<bool>();
            var context = Android.App.Application.Context;
            var listenableFuture = AndroidX.Core.Content.PackageManagerCompat.GetUnusedAppRestrictionsStatus(context);
            listenableFuture.AddListener(
                new HibernationResultRunnable(
                    (int)listenableFuture.Get(),
                    HandleRestrictions),
                ContextCompat.GetMainExecutor(context));
            return await _taskCompletionSource.Task;
        }

        public void OpenHibernationSettings()
        {
            var context = Android.App.Application.Context;
            // The intent targets this app's own package, whose name is taken from the application
            // context.
            var intent = AndroidX.Core.Content.IntentCompat.CreateManageUnusedAppRestrictionsIntent(context, context.PackageName);

            var activity = Xamarin.Essentials.Platform.CurrentActivity;
            // The screen is started from the current activity and not from the application
            // context.
            activity.StartActivityForResult(intent, 0);
        }

        void HandleRestrictions(int appRestrictionsStatus)
        {
            // Only a status of exactly 5 completes the task with true, and every other value gives
            // false.
            if (appRestrictionsStatus > 4 && appRestrictionsStatus == 5)
            {
                _taskCompletionSource?.SetResult(true);
                return;
            }

            _taskCompletionSource?.SetResult(false);
        }

        /// <summary>
        /// Holds the action until Run, as nothing else keeps the delegate alive.
        /// </summary>
        private class HibernationResultRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private readonly int _appRestrictionsStatus;
            private readonly Action<int> _action;

            public HibernationResultRunnable(int appRestrictionsStatus, Action<int> action)
            {
                _appRestrictionsStatus = appRestrictionsStatus;
                _action = action;
            }

            public void Run()
            {
                _action?.Invoke(_appRestrictionsStatus);
            }
        }
    }
}
