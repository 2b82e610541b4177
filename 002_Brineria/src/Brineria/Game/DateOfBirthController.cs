/*
 * Runs the age check. If the stored profile age already passes, verification completes at once.
 * Otherwise the age window opens, and a submitted age is turned into a birth year, checked, stored
 * on the profile, and followed by VERIFY_SUCCESS and SUBMITTED.
 */
using System;
using Brineria.Game.Routing;
using Brineria.MVCS;
using Brineria.UI;

namespace Brineria.Game {
  public class DateOfBirthController : IEventInjection, IInjectable {
    protected AnalyticsService analytics;

    public DateOfBirthController() {
    }

    public void Inject(IContext context) {
      context.AutoWire(ref analytics);
    }

    public void InjectEvents(IEventDispatcher dispatcher) {
      dispatcher.Tie(DateOfBirthEvent.INITIALIZE, InitializeDateOfBirtyVerification);
      dispatcher.Tie<DateOfBirthForm>(DateOfBirthEvent.SUBMIT, SubmitDateOfBirth);
    }

    public void InitializeDateOfBirtyVerification() {
      Player player = GameService.ActivePlayer;
      PlayerProfile profile = player.Profile;

      if(this.CanUseDateOfBirth(profile.Years)) {
        OnVerifyComplete();
        return;
      }

      WindowService.AgeVerify.Open().ToFront();
    }

    public void SubmitDateOfBirth(DateOfBirthForm form) {
      if(analytics != null) {
        analytics.SetUserYears(form.years);
      }

      // The age becomes a birth year string. With current year Y and age 20 it is "Y-20" as a
      // number, and CanUseDateOfBirth turns it back into 20.
      SubmitDateOfBirth(
        (DateTime.Now.Year - form.years).ToString()
      );
    }

    protected void SubmitDateOfBirth(string dateOfBirth) {
      if(!this.CanUseDateOfBirth(dateOfBirth)) {
        // Value can be bad or age is too low
        return;
      }

      Player player = GameService.ActivePlayer;
      PlayerProfile profile = player.Profile;

      profile.birthDay = dateOfBirth;

      OnVerifyComplete();

      DateOfBirthEvent.SUBMITTED.Emit();
    }

    public bool CanUseDateOfBirth(string dateOfBirth) {
      if(dateOfBirth == null) { return false; }

      int result;
      // A null or non-integer string is rejected before any age is computed.
      if(!int.TryParse(dateOfBirth, out result)) {
        return false;
      }

      int years = DateTime.Now.Year - result;
      return CanUseDateOfBirth(years);
    }

    public bool CanUseDateOfBirth(int years) {
      // Ages above 99 are rejected. minAge from the dynamic config is inclusive, so an age equal
      // to minAge passes.
      if(years > 99) { return false; }

      int minAge = GameData.DynamicConfig.player.minAge;
      return years >= minAge;
    }

    protected void OnVerifyComplete() {
      WindowService.AgeVerify.Close();

      DateOfBirthEvent.VERIFY_SUCCESS.Emit();
    }
  }
}
