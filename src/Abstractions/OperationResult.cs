/*
 * Carries the outcome of an operation as a success flag, a status, a message and lists of errors
 * and warnings, each behind a plain get/set pair. A result can be filled field by field or built
 * in one step through the two factory methods. Both factories set the flag, status and message
 * together, and CreateFailure derives its message from the number of errors it was given.
 */
#nullable enable
namespace Abstractions
{
	internal class OperationResult
	{
		public bool GetIsSuccess()
		{
			return isSuccess;
		}
		public void SetIsSuccess(bool value)
		{
			isSuccess = value;
		}
		public global::System.Collections.Generic.List<string> GetErrors()
		{
			return errors;
		}
		public void SetErrors(global::System.Collections.Generic.List<string> value)
		{
			errors = value;
		}
		public global::System.Collections.Generic.List<string> GetWarnings()
		{
			return warnings;
		}
		public void SetWarnings(global::System.Collections.Generic.List<string> value)
		{
			warnings = value;
		}
		public OperationStatus GetStatus()
		{
			return status;
		}
		public void SetStatus(OperationStatus value)
		{
			status = value;
		}
		public string GetMessage()
		{
			return message;
		}
		public void SetMessage(string value)
		{
			message = value;
		}
		
		private bool isSuccess;
		
		/// <summary>
		/// Starts as an empty list, so a fresh or successful result returns an empty list here
		/// rather than null. SetErrors replaces the reference with the caller's list.
		/// </summary>
		private global::System.Collections.Generic.List<string> errors = new global::System.Collections.Generic.List<string>();
		
		private global::System.Collections.Generic.List<string> warnings = new global::System.Collections.Generic.List<string>();
		
		private OperationStatus status;
		
		private string message = "";
		
		/// <summary>
		/// Errors and warnings keep their empty defaults, and the message stays an empty string
		/// unless one is passed.
		/// </summary>
		public static OperationResult CreateSuccess(OperationStatus status, string message = "")
		{
			OperationResult result = new OperationResult();
			result.SetIsSuccess(true);
			result.SetStatus(status);
			result.SetMessage(message);
			return result;
		}
		
		/// <summary>
		/// Keeps the caller's list itself, so later changes to that list show in the result. The
		/// message counts its entries: three errors give "Validation failed with 3 error(s)". A
		/// null list is stored first and then throws at errors.Count. Status falls back to the
		/// enum's default value.
		/// </summary>
		public static OperationResult CreateFailure(global::System.Collections.Generic.List<string> errors, OperationStatus status = default(OperationStatus))
		{
			OperationResult result = new OperationResult();
			result.SetIsSuccess(false);
			result.SetErrors(errors);
			result.SetStatus(status);
			result.SetMessage(global::System.String.Format("Validation failed with {0} error(s)", errors.Count));
			return result;
		}
	}
}
