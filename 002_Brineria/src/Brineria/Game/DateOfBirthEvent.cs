using Brineria.MVCS;

namespace Brineria.Game
{
	public static class DateOfBirthEvent
	{
		public static readonly EventID INITIALIZE = "date-of-birth-initialize";
		public static readonly EventID SUBMIT = "date-of-birth-submit";
		public static readonly EventID SUBMITTED = "date-of-birth-submitted";
		public static readonly EventID VERIFY_SUCCESS = "date-of-birth-verify-success";
	}
}
