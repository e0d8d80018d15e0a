/*
 * Records one finished tutorial step, together with the sending device, the client's clock and the
 * player's state.
 */
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;

namespace Valleza.Analytics.Events
{
    /// <summary>
    /// The player finished a step of a tutorial.
    /// </summary>
    public class TutorialStepCompleteEvent : GenericEvent
    {
        MetaDataObject mMetaData = new MetaDataObject();
        PlayerStateObject mPlayerState = new PlayerStateObject();

        public TutorialStepCompleteEvent()
            : base("tutorial_step_complete")
        {
        }

        public void SetData(string tutorialName, string stepName, int stepNumber, bool tutorialComplete, bool isFirstRun)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);
            analyticsRecord.Add("tutorial_name", tutorialName);
            analyticsRecord.Add("step_name", stepName);
            analyticsRecord.Add("step_number", stepNumber);
            // Both flags are stored as the text that bool.ToString gives, "True" or "False", not
            // as numbers or booleans.
            analyticsRecord.Add("tutorial_complete", tutorialComplete.ToString());
            analyticsRecord.Add("first_run", isFirstRun.ToString());
        }
    }
}
