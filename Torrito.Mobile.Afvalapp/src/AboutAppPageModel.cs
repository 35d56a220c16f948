/*
 * Backs an about-app page. It exposes build identifiers and the installed version, and offers
 * commands that open ProclaimerPageModel modally, launch two external web pages, or count taps on
 * the version number. The page-opening commands share the openingPage flag, which is set before
 * each open and cleared after it. Six taps during one visit push PushCheckPageModel, and the tap
 * count resets whenever the view appears.
 */
using System;
using System.Windows.Input;
using Torrito.Mobile.Afvalapp.Interfaces;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
  public class AboutAppPageModel : BasePageModel
  {
    /// <summary>
    /// Blocks the page-opening commands while a navigation or launch is in progress. CanExecute is
    /// not re-queried when this flag changes.
    /// </summary>
    private bool openingPage = false;
    /// <summary>
    /// Counts version-number taps. VersionNumberCommand's CanExecute requires it to be below six,
    /// but nothing here re-queries CanExecute as the count grows.
    /// </summary>
    private int tapCount;

    public string GitBranch { get; } = "develop";
    public string GitCommit { get; } = "bd33a51";
    public string GitSha { get; } = "bd33a51a532faa8b87fd6df394420474cb52be87";
  
    private ICommand openProclaimerCommand;
    public ICommand OpenProclaimerCommand =>
      openProclaimerCommand ?? (openProclaimerCommand = new Command(
                                  async (arg) => await OpenProclaimer(),
                                  (arg) => !openingPage));
  
    private ICommand openPrivacyPolicyCommand;
    public ICommand OpenPrivacyPolicyCommand =>
      openPrivacyPolicyCommand ?? (openPrivacyPolicyCommand = new Command(
                                      async (arg) => await OpenPrivacyPolicy(),
                                      (arg) => !openingPage));
  
    private ICommand openDeveloperSiteCommand;
    public ICommand OpenDeveloperSiteCommand =>
      openDeveloperSiteCommand ?? (openDeveloperSiteCommand = new Command(
        (arg) => OpenDeveloperSite(),
        (arg) => !openingPage));
  
    private ICommand versionNumberCommand;
    public ICommand VersionNumberCommand =>
      versionNumberCommand ?? (versionNumberCommand = new Command(
                                 async (arg) => await CountVersionNumberTap(),
                                 (arg) => tapCount < 6));
  
    private ICommand emptyCacheCommand;
    public ICommand EmptyCacheCommand =>
      emptyCacheCommand ?? (emptyCacheCommand = new Command((arg) => EmptyCache()));

    public string VersionNumber
    {
      get
      {
        var versionProvider = DependencyService.Get<IAppVersionProvider>();
        // The provider is looked up on every read. With none registered the text is "???";
        // otherwise the version gets a "v" prefix, so 1.2.0 shows as v1.2.0.
        return versionProvider != null ? $"v{versionProvider.AppVersion}" : "???";
      }
    }

    protected override void ViewIsAppearing(object sender, EventArgs e)
    {
      base.ViewIsAppearing(sender, e);
      // The tap count restarts each time the view appears, so the six taps must happen during one
      // visit.
      tapCount = 0;
    }

    private async System.Threading.Tasks.Task OpenProclaimer()
    {
      openingPage = true;
      // Pushes with null init data. The flag clears only after the push task completes.
      await CoreMethods.PushPageModel<ProclaimerPageModel>(null, modal: true);
      openingPage = false;
    }

    private async System.Threading.Tasks.Task OpenPrivacyPolicy()
    {
      openingPage = true;
      await DependencyService.Get<ILauncher>().OpenAsync(new Uri("https://wastecompany.example/privacyverklaring"));
      openingPage = false;
    }

    private void EmptyCache()
    {
    }

    private void OpenDeveloperSite()
    {
      openingPage = true;
      // OpenAsync is not awaited, so the flag is cleared right away and does not block repeated
      // taps.
      DependencyService.Get<ILauncher>().OpenAsync(new Uri("https://www.wastecompany.example"));
      openingPage = false;
    }

    async System.Threading.Tasks.Task CountVersionNumberTap()
    {
      tapCount++;
      // Only the sixth tap navigates, because the check is for equality. Taps one to five only
      // increment the count, and the sixth pushes the page non-modally.
      if (tapCount == 6)
      {
        await CoreMethods.PushPageModel<PushCheckPageModel>(null, modal: false);
      }
    }
  }
}
