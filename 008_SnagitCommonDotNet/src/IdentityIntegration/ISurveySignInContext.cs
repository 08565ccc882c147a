/*
 * Sign-in, trial-welcome and first-run callbacks for a survey flow, plus an in-progress check.
 */
namespace SnagitCommonDotNet.IdentityIntegration
{
    public interface ISurveySignInContext
    {
        void OnSignedIn();
        void OnTrialWelcomeComplete(bool isRegistered);
        void OnFirstRun(bool isRegistered);
        bool IsSurveyInProgress();
    }
}
