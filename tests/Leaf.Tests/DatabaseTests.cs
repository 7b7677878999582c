/*
 * Checks the database singleton that stores remembered users with passwords, messages between
 * pairs of users, a per-user history flag and per-user game info. Every test leaves its keys empty
 * at the end, so the next run starts from the same state.
 */
using System;
using System.Collections;
using System.Data;
using utils.helpers;
using Xunit;

namespace Leaf.Tests
{
	public class DatabaseTests
	{
		private static DBConnection Db
		{
			get
			{
				string bin = Install.Bin;
				return DBConnection.Instance;
			}
		}

		[Fact]
		public void RememberedUsersKeepTheLastPasswordAndGoAway()
		{
			Db.SetUser("db-user", "one");
			// Calling SetUser again on an existing name replaces the password instead of adding a
			// second entry.
			Db.SetUser("db-user", "two");
			Assert.Equal("two", Db.GetPassword("db-user"));
			Assert.Equal("two", (string)Db.GetUsers()["db-user"]);

			// A message is stored first so the last assertion shows that RemoveUser also deletes
			// that user's messages.
			Db.AddMessage("db-user", "friend", "hello", DateTime.Now, true);
			Db.RemoveUser("db-user");
			Assert.False(Db.GetUsers().ContainsKey("db-user"));
			// A user who is not stored gets the empty string, not null.
			Assert.Equal(string.Empty, Db.GetPassword("db-user"));
			Assert.Equal(0, Db.GetAllMessages("db-user", "friend").Rows.Count);
		}

		[Fact]
		public void MessagesAreFilteredByDirectionAndDeleted()
		{
			DateTime first = new DateTime(2026, 1, 2, 3, 4, 5);
			Db.AddMessage("me", "you", "in", first, true);
			Db.AddMessage("me", "you", "out", first.AddMinutes(1), false);
			// This message goes to another partner, so removals made on the first pair must leave
			// it in place.
			Db.AddMessage("me", "other", "elsewhere", first, true);

			DataTable incoming = Db.GetInMessages("me", "you");
			Assert.Equal(1, incoming.Rows.Count);
			Assert.Equal("in", incoming.Rows[0]["Messages"]);
			// The column name is spelled as the table has it.
			Assert.True((bool)incoming.Rows[0]["IsIncomming"]);
			Assert.Equal("out", Db.GetOutMessages("me", "you").Rows[0]["Messages"]);
			Assert.Equal(2, Db.GetAllMessages("me", "you").Rows.Count);

			// The message is picked by its time as text. The message to the other partner has the
			// same time and survives, so removal is scoped to the pair.
			Db.RemoveMessage("me", "you", first.ToString());
			Assert.Equal(0, Db.GetInMessages("me", "you").Rows.Count);
			// Even when called with false, this clears the outgoing message that is still left for
			// the pair.
			Db.RemoveAllMessages("me", "you", false);
			Assert.Equal(0, Db.GetAllMessages("me", "you").Rows.Count);
			Assert.Equal(1, Db.GetAllMessages("me", "other").Rows.Count);
			Db.RemoveAllMessages("me", "other");
			Assert.Equal(0, Db.GetAllMessages("me", "other").Rows.Count);
		}

		[Fact]
		public void HistoryFlagAndGameInfoAreStoredPerUser()
		{
			// A user with no stored flag reads false.
			Assert.False(Db.GetHistoryFlag("partner"));
			Db.SetHistoryFlag("partner", true);
			Assert.True(Db.GetHistoryFlag("partner"));
			Db.SetHistoryFlag("partner", false);
			Assert.False(Db.GetHistoryFlag("partner"));

			Db.SetGameInfo("gamer", "Halo", "first");
			// The second call replaces the first, so the result is a two-element array of the last
			// name and value. After RemoveGame it is an empty array, not null.
			Db.SetGameInfo("gamer", "Halo 2", "second");
			Assert.Equal(new[] { "Halo 2", "second" }, Db.GetGameInfo("gamer"));
			Db.RemoveGame("gamer");
			Assert.Empty(Db.GetGameInfo("gamer"));
		}
	}
}
