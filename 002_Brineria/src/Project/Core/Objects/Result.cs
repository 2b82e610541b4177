/*
 * Immutable result holding one ResultStatus, with shared Success and Fail instances. IsFailed and
 * IsSuccseed each test for one status value.
 */
namespace Project.Core.Objects
{
	public class Result
	{
		public readonly ResultStatus status;
		public Result(ResultStatus status)
		{
			this.status = status;
		}

		static public readonly Result Success = new Result(ResultStatus.Success);
		static public readonly Result Fail = new Result(ResultStatus.Fail);

		public bool IsFailed { get { return this.status == ResultStatus.Fail; } }
		public bool IsSuccseed { get { return this.status == ResultStatus.Success; } }

	}
}
