// Guild — create, search, request and accept, invite and accept, members, nurture, ranking, rewards, change master and name, dismiss, leave, dissolve, auto request; and the rules they rest on.
using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Several players are played in turn: each keeps its own save folder, and Become switches to one
/// by booting on that folder and logging in again.
/// </summary>
public class GuildTests
{
	const WWW_ERROR_CODE Ok = WWW_ERROR_CODE.Normal;
	const GameUtility.NurtureType Atk = GameUtility.NurtureType.Atk, HP = GameUtility.NurtureType.HP;

	static GuildManager G { get { return GuildManager.Instance; } }

	/// <summary>A new player on its own device (save folder); returns that folder, which logs the player in again.</summary>
	static string NewPlayer(out int uid)
	{
		uid = World.SignIn();
		// Read after SignIn, so it is the folder the new player's save was written to.
		return Application.persistentDataPath;
	}

	/// <summary>A returning player: a fresh start on the device (save folder) that holds its id, logged in by the game's own login.</summary>
	static void Become(string save)
	{
		// Must be set before Boot, so that the kept save read is this player's.
		Application.persistentDataPath = save;
		World.Boot(keepSave: true);
		Assert.Equal(Ok, World.Run(d => WWWManager.Instance.StartLogin(d)));
		World.LoadUser();
	}

	/// <summary>The guild user and guild, as the guild tab reads them (GuildNewViewController).</summary>
	internal static void Refresh()
	{
		// The reply fills G.User and G.Guild; tests call this after server-side changes so the
		// client sees them.
		World.Answer<GuildUserResultModel>((ok, no) => G.RequestGuildUser(ok, no, null, true, false));
	}

	internal static long Create(string name)
	{
		return World.Answer<GuildCreateResultModel>((ok, no) => G.RequestGuildCreate(name, ok, no, false)).gid;
	}

	/// <summary>As GuildGrowViewController builds it.</summary>
	internal static GuildNurtureResultModel Nurture(GameUtility.NurtureType type, int point)
	{
		// Sends the current G.GuildId, so the player must already be in a guild; point is how many
		// battle points go into the chosen stat.
		var param = new GuildNurtureRequestParams { gid = G.GuildId, type = (int)type, point = point };
		return World.Answer<GuildNurtureResultModel>((ok, no) => G.RequestGuildNurture(param, ok, no, false));
	}

	static void CheckNotification()
	{
		bool done = false;
		// Returns only once the poll's callback has run.
		G.CheckNotification(() => done = true, false);
		World.Wait(() => done);
	}

	static long[] MemberIds()
	{
		World.Answer<GuildGetMembersResultModel>((ok, no) => G.RequestGuildGetMembersAll(ok, no, false));
		// Reads the member list that the reply just loaded, in the order it holds them.
		return G.Members.MemberArray.Cast<GuildMemberModel>().Select(m => m.uid).ToArray();
	}

	/// <summary>Sets up the server stand-in's users and guilds.</summary>
	static void OnServer(Action<GameServer> set)
	{
		// The changes run under the server's lock, so they do not overlap with a request being
		// served.
		lock (World.Server.Lock) set(World.Server);
	}

	/// <summary>Server-side setup: the user becomes a member of the guild, or leaves it (gid 0).</summary>
	static void SetMember(int uid, long gid)
	{
		OnServer(s => {
			User u = s.Users[uid];
			// The user leaves the old guild's list first, so the user is never counted in two
			// guilds.
			if (u.GuildId != 0) s.Guilds[u.GuildId].Members.Remove(uid);
			if (gid != 0) s.Guilds[gid].Members.Add(uid);
			u.GuildId = gid;
			// A gid of 0 also clears the guild status.
			u.GuildSt = gid == 0 ? 0 : GameUtility.GuildStatusJoined;
		});
	}

	[Fact]
	public void MasterCreatesNurturesRenamesSetsAutoAndReadsRankingAndRewards()
	{
		NewPlayer(out int uid);
		Assert.False(G.HasJoined);
		long gid = Create("Dawn Hall");
		Assert.Equal(gid, G.GuildId);
		Refresh();
		Assert.True(G.HasJoined);
		Assert.True(G.IsMaster);
		Assert.Equal(("Dawn Hall", 1, (long)uid), (G.Guild.name, G.Guild.mCnt, G.Guild.mUid));
		Assert.Equal(0, G.GetBuff(Atk));

		World.OnServer(uid, u => u.AvblBPoint = 120);
		Nurture(Atk, 100);
		// Putting 100 of the 120 points into Atk gives Atk level 2, a buff of 1, guild level 2 and
		// 20 points left; HP stays at 0.
		Assert.Equal((2, 1, 0, 20, 2), (G.Guild.GetLv(Atk), G.GetBuff(Atk), G.GetBuff(HP), G.User.avblBPoint, G.Guild.lv));
		Assert.Equal(100, G.Guild.GetExp(Atk));

		var ranking = World.Answer<GuildGetRankingResultModel>((ok, no) => G.RequestGuildGetRanking(0, ok, no, false));
		Assert.Contains(ranking.ranking, r => r.id == gid && r.name == "Dawn Hall");
		var rewards = World.Answer<BattleRewardResultModel>((ok, no) => MenuManager.Instance.RequestGuildGetReward(ok, no, false));
		Assert.NotEmpty(rewards.rewards);
		Assert.True(rewards.rewards[0].re1Cnt > 0);

		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildChangeName("Dusk Hall", ok, no, false)));
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildAutoRequest(true, ok, no, false)));
		Assert.Equal(1, G.Guild.auto);
		Refresh();
		// Name, auto request and buff are read back after a fresh read, not just from the replies.
		Assert.Equal(("Dusk Hall", 1, 1), (G.Guild.name, G.Guild.auto, G.GetBuff(Atk)));
	}

	[Fact]
	public void RequestAcceptedThenMasterHandedOverAndFormerMasterDismissed()
	{
		string saveA = NewPlayer(out int a);
		long gid = Create("Iron Gate");
		World.OnServer(a, u => u.AvblBPoint = 100);
		Nurture(HP, 100);
		string saveB = NewPlayer(out int b);

		// GuildSearchViewController: search by the master's player id, then ask to join.
		var found = World.Answer<GuildSearchResultModel>((ok, no) => G.RequestGuildSearch(2, a.ToString(), ok, no, false));
		Assert.Equal(gid, found.guilds.Single().gid);
		World.Answer<GuildRequestResultModel>((ok, no) => G.RequestGuildRequest(gid, ok, no, false));
		Refresh();
		Assert.True(G.JoinRequesting);
		Assert.False(G.HasJoined);
		Assert.Equal(gid, G.GetJoiningGuild().id);
		// The guild asked has a buff, but it does not apply while the request is pending.
		Assert.Equal((1, 0), (G.Guild.GetBuff(HP), G.GetBuff(HP)));

		Become(saveA);
		// The menu's poll (MenuManager.CheckUpdate) brings the master the requests and the badge; the accept list reads them.
		CheckNotification();
		// The request reaches the master only through this poll, not through the earlier reads.
		Assert.Equal(b, G.Requests.users.Single().uid);
		Assert.Equal(1, G.GetNotificationCount());
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildAccept(G.Requests.users[0], ok, no, false)));
		Assert.Equal(2, G.Guild.mCnt);
		Assert.Equal(new long[] { a, b }, MemberIds());

		// The master hands over to b; the Refresh below shows a as a plain member.
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildChangeMaster(b, ok, no, false)));
		Refresh();
		Assert.False(G.IsMaster);
		Assert.Equal(b, G.Guild.mUid);

		Become(saveB);
		Assert.True(G.IsMaster);
		// Now joined, b gets the HP buff that did not apply while the request was pending.
		Assert.Equal(1, G.GetBuff(HP));
		Assert.Equal(new long[] { a, b }, MemberIds());
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildDismissMember(a, ok, no, false)));
		Assert.Equal(1, G.Guild.mCnt);
		Assert.Equal(new long[] { b }, G.Members.MemberArray.Cast<GuildMemberModel>().Select(m => m.uid));
		Become(saveA);
		// The dismissal reaches a at its next login.
		Assert.False(G.HasJoined);
	}

	[Fact]
	public void InviteAcceptedThenLeftAutoRequestJoinsAtOnceAndDissolveEmptiesTheGuild()
	{
		string saveA = NewPlayer(out int a);
		long gid = Create("Blue Tide");
		string saveB = NewPlayer(out int b);

		Become(saveA);
		// Search type 1 finds a player by id.
		var hit = World.Answer<GuildSearchMemberResultModel>((ok, no) => G.RequestGuildSearchMember(1, b, ok, no, false));
		Assert.Equal(b, hit.users.Single().id);
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildInviteMember(b, ok, no, false)));
		var recruits = World.Answer<GuildGetRecruitsResultModel>((ok, no) => G.RequestGuildGetRecruits(ok, no, false));
		Assert.Equal(b, recruits.users.Single().uid);
		// Switched on here so that b's later request, after leaving, joins at once.
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildAutoRequest(true, ok, no, false)));

		Become(saveB);
		CheckNotification();
		// The invitation's notification id is the guild's gid.
		Assert.Equal((1, gid), (G.GetNotificationCount(), G.LastNotificationId));
		var invitations = World.Answer<GuildGetInvitationsResultModel>((ok, no) => G.RequestGuildGetInvitations(ok, no, null, false, false));
		Assert.Equal(gid, invitations.guilds.Single().gid);
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildAcceptInvitation(gid, ok, no, false)));
		Refresh();
		Assert.True(G.HasJoined);
		Assert.False(G.IsMaster);
		// A joined member has no invitations to mark.
		Assert.Equal((0L, 0), (G.LastNotificationId, G.GetNotificationCount()));

		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildLeave(ok, no, false)));
		Refresh();
		Assert.False(G.HasJoined);
		// Auto request: the request is a join.
		World.Answer<GuildRequestResultModel>((ok, no) => G.RequestGuildRequest(gid, ok, no, false));
		Refresh();
		Assert.True(G.HasJoined);

		Become(saveA);
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildDissolve(ok, no, false)));
		// Dissolving clears the master's joined state without a fresh read.
		Assert.False(G.HasJoined);
		Refresh();
		Assert.Equal(0, G.GuildId);
		Become(saveB);
		// The member left in the guild loses it too.
		Assert.False(G.HasJoined);
	}

	[Fact]
	public void MasterRefusedCreateRequestLeaveAndEmptyNameAndADismissOfAGoneMemberDropsIt()
	{
		NewPlayer(out int b);
		// a is signed in last, so a is the current player and becomes the master.
		NewPlayer(out int a);
		// The client's own check: no name is sent.
		Assert.Equal(WWW_ERROR_CODE.EmptyNameErr, World.Reply((ok, no) => G.RequestGuildChangeName("", ok, no, false)));
		// The refused name is never sent, so no request stays loading.
		Assert.False(WWWManager.Instance.IsLoading);
		long gid = Create("Red Fort");
		// The join is made on the server only; the Refresh below brings the count of 2 to the
		// client.
		SetMember(b, gid);
		Refresh();
		Assert.Equal(2, G.Guild.mCnt);

		// r => ok() turns the typed success callback into the plain one Reply takes.
		Assert.Equal(WWW_ERROR_CODE.GuildAlreadyJoined, World.Reply((ok, no) => G.RequestGuildCreate("Other Fort", r => ok(), no, false)));
		Assert.Equal(WWW_ERROR_CODE.GuildAlreadyJoined, World.Reply((ok, no) => G.RequestGuildRequest(1, r => ok(), no, false)));
		// The master cannot leave its own guild.
		Assert.Equal(WWW_ERROR_CODE.GuildUserLeaveFailed, World.Reply((ok, no) => G.RequestGuildLeave(ok, no, false)));
		Assert.Equal(gid, G.GuildId);

		Assert.Equal(new long[] { a, b }, MemberIds());
		// b leaves on the server only, so the client's list still holds b.
		SetMember(b, 0);
		// The member had gone already: the refusal drops it from the list and the count.
		Assert.Equal(WWW_ERROR_CODE.GuildMasterKickFailed, World.Reply((ok, no) => G.RequestGuildDismissMember(b, ok, no, false)));
		Assert.Equal(1, G.Guild.mCnt);
		Assert.Equal(new long[] { a }, G.Members.MemberArray.Cast<GuildMemberModel>().Select(m => m.uid));
		Refresh();
		Assert.True(G.IsMaster);
	}

	[Fact]
	public void NonMemberRefusedByAFullGuildCancelsARequestAndAMemberCannotActAsMaster()
	{
		NewPlayer(out int a);
		long gid = Create("Grey Keep");
		string saveB = NewPlayer(out int b);

		// Nine more entries make the guild full; only the count matters here.
		OnServer(s => s.Guilds[gid].Members.AddRange(Enumerable.Repeat(a, 9)));
		Assert.Equal(WWW_ERROR_CODE.GuildMemberFull, World.Reply((ok, no) => G.RequestGuildRequest(gid, r => ok(), no, false)));
		// Removes the nine entries just added, leaving the master.
		OnServer(s => s.Guilds[gid].Members.RemoveRange(1, 9));
		// The refused request leaves no pending request and no guild on the client.
		Assert.Equal((0L, false), (G.GuildId, G.JoinRequesting));

		World.Answer<GuildRequestResultModel>((ok, no) => G.RequestGuildRequest(gid, ok, no, false));
		Refresh();
		Assert.True(G.JoinRequesting);
		// The request is cancelled under the player's own uid.
		Assert.Equal(Ok, World.Reply((ok, no) => G.RequestGuildCancelRequest(WWWManager.Instance.Uid, ok, no, false)));
		Refresh();
		Assert.Equal((0L, false), (G.GuildId, G.JoinRequesting));

		SetMember(b, gid);
		// b's login picks up the membership set on the server.
		Become(saveB);
		Assert.True(G.HasJoined);
		Assert.False(G.IsMaster);
		Assert.Equal(WWW_ERROR_CODE.GuildNameChangeFailed, World.Reply((ok, no) => G.RequestGuildChangeName("Mine Now", ok, no, false)));
		Assert.Equal(WWW_ERROR_CODE.GuildAutoRequestFailed, World.Reply((ok, no) => G.RequestGuildAutoRequest(true, ok, no, false)));
		Assert.Equal(WWW_ERROR_CODE.GuildMasterDissolveFailed, World.Reply((ok, no) => G.RequestGuildDissolve(ok, no, false)));
		// Neither the client's state nor, after the Refresh below, the server's was changed by the
		// refused calls.
		Assert.Equal((gid, "Grey Keep", 0), (G.GuildId, G.Guild.name, G.Guild.auto));
		Refresh();
		Assert.Equal((gid, "Grey Keep", 0), (G.GuildId, G.Guild.name, G.Guild.auto));
	}
}
