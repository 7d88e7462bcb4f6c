/*
 * Extension methods that animate a VisualElement's TranslationX, TranslationY or both, from their
 * current values to a target. Each returns a task that completes when the animation ends. Each
 * animation is committed under a fixed handle name, and the matching Cancel method aborts it by
 * that same name. The property setters reach the view through a weak reference, so a running
 * animation does not on its own keep the view alive.
 */
using Xamarin.Forms;
using System;
using System.Threading.Tasks;


namespace Pritarix.XF.UI.Views
{
    public static class ViewExtensions
    {
        /// <summary>
        /// The start value is read once, at call time. Example: with TranslationX 0, x 100 and the
        /// defaults, about 250 / 16 ≈ 15 frame updates move the view linearly to 100 over 250 ms.
        /// </summary>
        public static Task<bool> TranslateXTo(this VisualElement view, double x, uint durationInMS = 250, Easing easing = null, uint rateInMS = 16)
        {
            easing = easing ?? Easing.Linear;

            var tcs = new TaskCompletionSource<bool>();
            WeakReference<VisualElement> weakViewRef = new WeakReference<VisualElement>(view);
            var start = view.TranslationX;
  
            var animation = new Animation((value) =>
            {
                if (weakViewRef.TryGetTarget(out VisualElement v))
                {
                    v.TranslationX = value;
                }
            }, start, x, easing);
            // The task's result is wasCancelled, not success: false means the animation ran to its
            // end, and true means it was aborted.
            animation.Commit(view, "TranslateXTo", length: durationInMS, rate:rateInMS, finished: (value, wasCancelled) => tcs.SetResult(wasCancelled));

            return tcs.Task;
        }

        /// <summary>
        /// This is not an extension method (it has no this), so it is called as
        /// ViewExtensions.CancelTranslateXTo(view). The handle string must match the one given to
        /// Commit.
        /// </summary>
        public static void CancelTranslateXTo(VisualElement view)
        {
            view.AbortAnimation("TranslateXTo");        
        }

        public static Task<bool> TranslateYTo(this VisualElement view, double y, uint durationInMS = 250, Easing easing = null, uint rateInMS = 16)
        {
            easing = easing ?? Easing.Linear;

            var tcs = new TaskCompletionSource<bool>();
            WeakReference<VisualElement> weakViewRef = new WeakReference<VisualElement>(view);
            var start = view.TranslationY;
            
            var animation = new Animation((value) =>
            {
                if (weakViewRef.TryGetTarget(out VisualElement v))
                {
                    v.TranslationY = value;
                }
            }, start, y, easing);
            animation.Commit(view, "TranslateYTo", length: durationInMS, rate: rateInMS, finished: (value, wasCancelled) => tcs.SetResult(wasCancelled));

            return tcs.Task;
        }

        public static void CancelTranslateYTo(VisualElement view)
        {
            view.AbortAnimation("TranslateYTo");
        }

        public static Task<bool> TranslateXYTo(this VisualElement view, double x, double y, uint durationInMS = 250, Easing easing = null, uint rateInMS = 16)
        {
            easing = easing ?? Easing.Linear;

            var tcs = new TaskCompletionSource<bool>();
            WeakReference<VisualElement> weakViewRef = new WeakReference<VisualElement>(view);

            // Both child animations span 0 to 1 of the parent's timeline, so X and Y move together
            // with the same duration and easing under one handle.
            Animation animation = new Animation();
            animation.Add(0, 1, new Animation((value) =>
            {
                if (weakViewRef.TryGetTarget(out VisualElement v))
                {
                    v.TranslationX = value;
                }
            }, view.TranslationX, x, easing));
            animation.Add(0, 1, new Animation((value) =>
            {
                if (weakViewRef.TryGetTarget(out VisualElement v))
                {
                    v.TranslationY = value;
                }
            }, view.TranslationY, y, easing));
            animation.Commit(view, "TranslateXYTo", length: durationInMS, rate: rateInMS, finished: (value, wasCancelled) => tcs.SetResult(wasCancelled));

            return tcs.Task;
        }

        public static void CancelTranslateXYTo(VisualElement view)
        {
            view.AbortAnimation("TranslateXYTo");
        }

    }
}
