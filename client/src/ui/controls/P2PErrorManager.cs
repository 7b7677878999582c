/*
 * Process-wide lists collect member names and error codes from failed peer connections, with
 * duplicates ignored. They format both as comma-separated text and report an error whenever any
 * member was recorded. Clear empties both lists between attempts.
 */
namespace client.ui.controls
{
	using System;
	using System.Collections;
	using System.Text;

	internal class P2PErrorManager
	{
		static ArrayList members = new ArrayList();
		static ArrayList errors = new ArrayList();

		public static void AddMember(string member)
		{
			if (!members.Contains(member))
			{
				members.Add(member);
			}
		}

		public static void AddError(string error)
		{
			if (!errors.Contains(error))
			{
				errors.Add(error);
			}
		}

		public static string GetStringMembers()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string member in members)
			{
				sb.Append(member);
				sb.Append(", ");
			}
			// Drops the trailing ", " left after the last member.
			sb.Length -= 2;
			return sb.ToString();
		}

		public static string GetStringErrors()
		{
			// Example: errors "a" and "b" give "Error code: a, b ."; with no errors "Error code:  .".
			StringBuilder sb = new StringBuilder("Error code: ");
			foreach (string error in errors)
			{
				sb.Append(error);
				sb.Append(", ");
			}
			if (errors.Count > 0)
				sb.Length -= 2;
			return sb.Append(" .").ToString();
		}

		public static void Clear()
		{
			members.Clear();
			errors.Clear();
		}

		/// <summary>
		/// Only recorded members count here; errors added without a member do not set this flag.
		/// </summary>
		public static bool IsError
		{
			get
			{
				if (members.Count > 0)
				{
					return true;
				}
				return false;
			}
		}
	}
}
