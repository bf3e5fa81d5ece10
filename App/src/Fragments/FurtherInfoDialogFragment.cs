/*
 * Shows a full-screen dialog that cannot be cancelled and that hosts a FurtherInfoFragment child.
 * NewInstance stores the view model and styles in FragmentCache under the two public keys instead
 * of passing them as arguments; this class never reads them back itself. OnStart shapes the window
 * every time it runs, but adds the child only once.
 */
using Android.OS;
using Android.Views;
using Android.App;
using Android.Support.V4.App;
using App.Core.ViewModel;
using Ixsavik.Toolkit;
using App.Core.Styles;

namespace App.Fragments
{
    public class FurtherInfoDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public const string FURTHER_INFO_VIEW_MODEL_KEY = "FurtherInfoViewModel";
        public const string BASE_STYLES_KEY = "QuestionInfoStyles";

        public static FurtherInfoDialogFragment NewInstance(BaseStyles styles, FurtherInfoViewModel furtherInfoViewModel)
        {
            FragmentCache.Instance.SaveFragmentParameter(FURTHER_INFO_VIEW_MODEL_KEY, furtherInfoViewModel);
            FragmentCache.Instance.SaveFragmentParameter(BASE_STYLES_KEY, styles);
            return new FurtherInfoDialogFragment();
        }

        public FurtherInfoDialogFragment() : base()
        {
            // This first setting stops cancelling through the fragment. OnStart repeats it on the
            // Dialog itself and also blocks touches outside the dialog.
            Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.include_further_info_dialog, container, false);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Removes the default title bar, so only the inflated layout is shown.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog.SetCancelable(false);
            Dialog.SetCanceledOnTouchOutside(false);
            // A transparent background combined with a match-parent size lets the inflated layout
            // fill the screen without the default dialog frame.
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Dialog.Window.SetWindowAnimations(Resource.Style.Dialog_Animetion);

            // The child is added on the first start only, so going back to the dialog keeps the
            // one child in the container.
            if (ChildFragmentManager.FindFragmentById(Resource.Id.include_further_info_dialog) != null)
            {
                return;
            }

            var furtherInfoFragment = FurtherInfoFragment.NewInstance();

            var transaction = ChildFragmentManager.BeginTransaction();
            // The child goes into a container inside the layout from OnCreateView. By the time
            // OnStart runs, that view already exists.
            transaction.Add(Resource.Id.include_further_info_dialog, furtherInfoFragment);
            transaction.Commit();
        }
    }
}
