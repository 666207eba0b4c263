// Stands in for the maker's platform (Welririx): the result of every platform and business call.
namespace Welririx.Core
{
	public enum ResultSeverity { SUCCESS, INFORMATION, ERROR, FATAL }

	public class Result
	{
		public const long SUCCESS = 0;
		public const long NO_DATA_FOUND = 100;

		public Result(long code) : this(code, ResultSeverity.SUCCESS, "") { }

		public Result(long code, ResultSeverity severity, string message)
		{
			Code = code;
			Severity = severity;
			Message = message;
		}

		/// <summary>A fresh success.</summary>
		public static Result Success { get { return new Result(SUCCESS); } }

		/// <summary>A success telling that nothing was found.</summary>
		public static Result NoDataFound { get { return new Result(NO_DATA_FOUND, ResultSeverity.INFORMATION, "No data found."); } }

		public long Code { get; }
		public ResultSeverity Severity { get; }
		public string Message { get; }
		public bool IsSuccess { get { return Severity < ResultSeverity.ERROR; } }
		public bool IsNoDataFound { get { return IsSuccess && Code == NO_DATA_FOUND; } }

		/// <summary>Keeps the first failure; a failure beats NoDataFound, NoDataFound beats a plain success.</summary>
		public static Result operator +(Result a, Result b)
		{
			if (!a.IsSuccess) return a;
			if (!b.IsSuccess) return b;
			return a.IsNoDataFound || !b.IsNoDataFound ? a : b;
		}
	}
}
