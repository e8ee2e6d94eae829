/*
 * Interprets a chat line as a command. Parse splits the text on single spaces, takes the first
 * token as the command name, and acts through the game, room, client and database services reached
 * via FonixEnvironment. Matching runs in three switch stages in a row. The first runs only for a
 * speaker with rights in their current room and compares the name exactly as typed. The second
 * runs only above rank 1 and the third for everyone, both on the lowercased name. Many commands
 * then check a fuse or rank of their own, and MergeParams rebuilds trailing arguments into one
 * string for reasons and alert texts.
 */
using System;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Messages;
using System.Linq;
using System.Text;
using Dallatro.Core;
using System.Data;
using Dallatro.Storage;
using System.Threading.Tasks;
using Dallatro.HabboHotel.Users;
using Dallatro.HabboHotel.Users.Authenticator;

namespace Dallatro.HabboHotel.Misc
{
    /// <summary>
    /// Holds no fields, so each call works only on the session, the input and the shared game
    /// services.
    /// </summary>
    internal static class ChatCommandHandler
    {
        /// <summary>
        /// Joins Params from index Start to the end with one space between tokens and none before
        /// the first. Because Parse splits on single spaces, runs of spaces survive the round trip:
        /// "a  b" splits to ["a", "", "b"], and MergeParams from 0 gives "a  b" again. With ["ban",
        /// "bob", "900", "spam", "bot"] and Start 3 the result is "spam bot". With Start at or past
        /// Params.Length the result is an empty string, which roomkick reads as no alert text.
        /// </summary>
        internal static string MergeParams(string[] Params, int Start)
        {
            StringBuilder MergedParams = new StringBuilder();

            for (int i = 0; i < Params.Length; i++)
            {
                if (i < Start)
                    continue;

                // Indices below Start are skipped rather than starting the loop at Start, and the
                // test i > Start then puts a space before every token except the one at Start.
                if (i > Start)
                    MergedParams.Append(" ");

                MergedParams.Append(Params[i]);
            }

            return MergedParams.ToString();
        }

        /// <summary>
        /// Returns false when no reachable case matches the command name, and from several cases
        /// when a permission or lookup check fails. Returns true when a case finishes, and also
        /// whenever an exception is thrown inside the try, because the final catch swallows it. An
        /// empty Input splits to one empty token, matches nothing and yields false. A missing
        /// argument usually throws on Params and so ends the command with true and no message.
        /// </summary>
        internal static bool Parse(GameClient Session, string Input)
        {
            // Repeated spaces leave empty tokens: "kick  bob" puts an empty string in Params[1]
            // and bob in Params[2].
            string[] Params = Input.Split(' ');
            string Username = null;
            GameClient TargetClient = null;
            // These lookups run before the try, so a null Input or a failing user lookup on
            // Session throws out of Parse instead of being swallowed. room is null when the
            // speaker is in no room, and that skips the first stage entirely.
            Room room = Session.GetHabbo().CurrentRoom;
            RoomUser roomUser = null;

            // Everything below sits under one catch-all. In any case, a missing argument, a failed
            // parse or a null lookup therefore ends the command with true and no message, unless
            // that case catches the exception itself.
            try
            {
                    // The room read before the try decides whether the first stage is tried at
                    // all.
                    if (room != null)
                    {
                        // First stage: only for speakers for whom CheckRights(Session, true) holds
                        // in their current room.
                        if (room.CheckRights(Session, true))
                        {
                            // Params[0] is compared exactly as typed here, unlike the later
                            // stages, so "Shutdown" reaches none of these cases. The default only
                            // breaks, so any name not matched here goes on to the later stages.
                            switch (Params[0])
                            {
                                case "givedrink":
                                    {
                                        // Lacking fuse_admin ends the command with true and no
                                        // message, and the later stages are not tried.
                                        if (!Session.GetHabbo().HasFuse("fuse_admin")) { return true; }

                                        // The room is fetched again by CurrentRoomId from the room
                                        // manager; a null result returns false.
                                        room = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);
                                        // A name that is not online gives a null TargetClient, and
                                        // the next lookup then throws into the outer catch. The
                                        // target must stand in the speaker's room, otherwise
                                        // roomUser is null and false is returned.
                                        TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);

                                        if (room == null)
                                            return false;

                                        roomUser = room.GetRoomUserByHabbo(TargetClient.GetHabbo().Id);
                                        if (roomUser == null)
                                            return false;

                                        // A missing or non-numeric item id is swallowed here, so
                                        // the command still returns true without carrying
                                        // anything.
                                        try
                                        {
                                            roomUser.CarryItem(int.Parse(Params[2]));
                                        }
                                        catch (Exception) { }

                                        return true;
                                    }
                                case "shutdown":
                                    {
                                        // Rank is the only gate, and below 7 the command ends with
                                        // true and no message.
                                        if (Session.GetHabbo().Rank < 7)
                                            return true;

                                        // The request is logged with the speaker's name and the
                                        // local time through the critical-exception log before
                                        // shutdown starts.
                                        Core.Logging.LogCriticalException("User '" + Session.GetHabbo().Username + "' sent a request to shutdown the server at " + DateTime.Now.ToString() + ".");
                                        // PreformShutDown runs on a separately started Task, so
                                        // Parse returns true without waiting for the shutdown to
                                        // finish.
                                        Task ShutdownTask = new Task(new Action(FonixEnvironment.PreformShutDown));
                                        ShutdownTask.Start();
                                        return true;
                                    }
                                #region Add
                                case "addhorse":
                                    {
                                        // Only the first token after the command is used as the
                                        // name, so a pet name containing spaces cannot be matched
                                        // in full.
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            // The name is bound as a parameter, but it is compared
                                            // with LIKE, so % and _ in it act as wildcards:
                                            // "addhorse %" would match every pet the speaker owns.
                                            dbClient.AddParamWithValue("tag", PetName);

                                            // Sets type 13 on each of the speaker's pets whose
                                            // name matches. Zero or several rows may change, and
                                            // nothing is reported either way. No rank or fuse
                                            // check applies beyond this stage's room-rights gate.
                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '13' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }
                                        return true;
                                    }
                                case "say":
                                    if (Session.GetHabbo().Rank < 7)
                                        return true;

                                    // say needs rank 7 or higher. The target must be online and in
                                    // the speaker's current room; otherwise a null dereference
                                    // ends the command in the outer catch.
                                    TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                    roomUser = room.GetRoomUserByHabbo(TargetClient.GetHabbo().Id);

                                    // The spoken text starts after "say", a space, the target's
                                    // username and another space, hence 5 plus the name length.
                                    // "say Bob hello there" gives 5 + 3 = 8 and the text "hello
                                    // there". The offset uses the stored username's length, so the
                                    // typed name must have that same length for the cut to land
                                    // after it.
                                    roomUser.Chat(Session, Input.Substring(5 + TargetClient.GetHabbo().Username.Length), false);
                                    return true;
                                case "disconnect":
                                    // Below rank 7 nothing happens and true is returned. Otherwise
                                    // the target is found by name and disconnected, and a name
                                    // that is not online throws into the outer catch.
                                    if (Session.GetHabbo().Rank >= 7)
                                    {
                                        TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                        roomUser = room.GetRoomUserByHabbo(TargetClient.GetHabbo().Id);
                                        TargetClient.Disconnect();
                                    }
                                    return true;
                                case "addpigeon":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '22' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "addgood":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '21' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "addmonkey":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '14' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "addmonster":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '15' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "addplant":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '16' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "addbunny":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '17' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }
                                        return true;
                                    }
                                case "addevil":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '18' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "adddep":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '19' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                case "addluv":
                                    {
                                        string PetName = Params[1];

                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            dbClient.AddParamWithValue("tag", PetName);

                                            dbClient.query("UPDATE `user_pets` SET  `type` =  '20' WHERE  `user_id` =" + Session.GetHabbo().Id + " AND  `name` LIKE  @tag");
                                        }

                                        return true;
                                    }
                                #endregion
                                #region Administrator Commands 


                                case "sethome":
                                    {
                                        // Params[1] is read before the rank check, so a bare
                                        // "sethome" throws into the outer catch at any rank.
                                        string home = Params[1];

                                        if (Session.GetHabbo().Rank >= 7)
                                        {
                                            uint homeRoomId;
                                            // Text that is not a whole number within the uint
                                            // range returns true and changes nothing.
                                            if (!uint.TryParse(home, out homeRoomId))
                                                return true;

                                            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                            {
                                                // The UPDATE has no WHERE clause, so home_room is
                                                // set on every row of users. The ALTER TABLE then
                                                // makes the same id the column default for rows
                                                // inserted later.
                                                dbClient.query("update users set home_room='" + homeRoomId + "'");
                                                dbClient.query("ALTER TABLE users MODIFY home_room int(10) UNSIGNED NOT NULL DEFAULT " + homeRoomId + ";");
                                                Session.SendNotif(home + " is now homeroom!!");
                                            }
                                            if (Session.GetHabbo().Rank >= 7)
                                            {
                                                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                                {
                                                    dbClient.query("");
                                                    Session.SendNotif(home + " is now homeroom!");
                                                }
                                            }
                                        }
                                        return true;
                                    }
                                case "giverank":
                                    {
                                        // giverank needs exactly three tokens and rank 7 or
                                        // higher; any other shape returns true with no message. A
                                        // non-numeric rank makes int.Parse throw into the outer
                                        // catch.
                                        if (Params.Length == 3 && Session.GetHabbo().Rank >= 7)
                                        {

                                            int Rank = int.Parse(Params[2]);
                                            // The target must be online, because its stored
                                            // username is read from the client. The update then
                                            // matches that stored username, not the typed text.
                                            GameClient TargetClient1 = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo((Params[1]));
                                            string name2 = TargetClient1.GetHabbo().Username;

                                            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                            {
                                                dbClient.AddParamWithValue("username", name2);
                                                // Only the database row changes here; the online
                                                // user object keeps its old rank, and the target is
                                                // disconnected right after the notice.
                                                dbClient.query("UPDATE  `users` SET  `rank` =  '" + Rank + "' WHERE  `users`.`username` = @username");
                                                Session.SendNotif(name2 + " is now ranked" + Rank + " !");
                                                TargetClient1.Disconnect();
                                            }
                                            return true;
                                        }
                                        return true;
                                    }
                                case "enable":
                                    {
                                        // enable applies the effect to the speaker. It needs
                                        // exactly two tokens, and anything else, extra words
                                        // included, gets the prompt. A non-numeric id throws into
                                        // the outer catch.
                                        if (Params.Length == 2)
                                        {
                                            int EffectID = int.Parse(Params[1]);

                                            Session.GetHabbo().GetAvatarEffectsInventoryComponent().ApplyEffect(EffectID, true);
                                            return true;
                                        }

                                        Session.SendNotif("Please specify an effect ID to enable.");
                                        return true;
                                    }
                                case "effect":
                                    {
                                        // effect works like enable but targets a named online
                                        // user. No rank or fuse check applies beyond the
                                        // room-rights gate, and an unknown name throws into the
                                        // outer catch.
                                        if (Params.Length == 3)
                                        {
                                            int EffectID = int.Parse(Params[2]);
                                            GameClient TargetClient1 = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo((Params[1]));
                                            TargetClient1.GetHabbo().GetAvatarEffectsInventoryComponent().ApplyEffect(EffectID, true);
                                            return true;
                                        }

                                        Session.SendNotif("Please specify an effect ID to enable.");
                                        return true;
                                    }

                                case "unload":
                                    {
                                        // unload unloads the speaker's current room through the
                                        // room manager; the only gate is this stage's room-rights
                                        // check.
                                        room = Session.GetHabbo().CurrentRoom;
                                        FonixEnvironment.GetGame().GetRoomManager().UnloadRoom(room);
                                        return true;
                                    }
                                case "disablediagonal":
                                    {
                                        // Whatever the command name says, each use flips
                                        // DiagonalEnabled, so a second use turns diagonal walking
                                        // back on.
                                        Room Room = Session.GetHabbo().CurrentRoom;

                                        if (Room.DiagonalEnabled)
                                            Room.DiagonalEnabled = false;

                                        else
                                            Room.DiagonalEnabled = true;
                                        return true;
                                    }
                                case "setmax":
                                    {
                                        room = Session.GetHabbo().CurrentRoom;
                                        try
                                        {
                                            // Missing or non-numeric input reaches the local catch
                                            // below, which returns false rather than true.
                                            int newUserMax = int.Parse(Params[1]);

                                            // Only rank exactly 1 is capped at 100. Every other
                                            // rank may write any int, zero and negatives included;
                                            // rank 2 with 500 writes 500.
                                            if (newUserMax > 100 && Session.GetHabbo().Rank == 1)
                                                Session.SendNotif2("You do not have authorization to raise max users to above 100.");

                                            else
                                            {
                                                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                                {
                                                    // The new maximum is written to the database only,
                                                    // and then the loaded room is unloaded; the room
                                                    // object itself is not given the value here.
                                                    dbClient.query("UPDATE rooms SET users_max = " + newUserMax + " WHERE id = " + room.RoomId);
                                                }

                                                FonixEnvironment.GetGame().GetRoomManager().UnloadRoom(room);
                                            }
                                        }
                                        catch { return false; }

                                        return true;
                                    }

                                #endregion Administrator Command



                                default:
                                    break;
                            }
                        }
                    }

                    // Second stage: any rank above 1, whether or not the speaker holds room
                    // rights. The name is lowercased, so "PUSH" and "push" hit the same case, and
                    // names not matched here go on to the everyone stage.
                    if (Session.GetHabbo().Rank > 1)
                    {
                        switch (Params[0].ToLower())
                        {
                            #region Mod/Staff Commands
                            case "push":
                                {

                                    // push needs the "default" fuse; without it the result is
                                    // false.
                                    if (!Session.GetHabbo().HasFuse("default"))
                                        return false;

                                    // Both users are looked up in the room found by CurrentRoomId,
                                    // and a missing room returns false.
                                    Room r = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);

                                    if (r != null)
                                    {
                                        if (Params[1] == null)
                                        {
                                            Session.SendNotif2("type in a user");
                                            return false;
                                        }

                                        // The target is found by name among the room's users. The
                                        // speaker is found by id next, because the speaker's
                                        // position and facing decide the push.
                                        roomUser = r.GetRoomUserByHabbo(Params[1]);

                                        if (roomUser == null)
                                        {
                                            Session.SendNotif2("User: " + Params[1] + " is not in the room.");
                                            return false;
                                        }

                                        RoomUser roomUser2 = r.GetRoomUserByHabbo(Session.GetHabbo().Id);
                                        if (roomUser2 == null)
                                            return false;

                                        // Adjacency test: at least one axis must differ by exactly
                                        // one, and neither axis may differ by more than one. That
                                        // covers the eight surrounding tiles and rejects the same
                                        // tile. With the speaker at (5,5), a target at (6,4)
                                        // passes, (7,5) fails on |dx| = 2, and (5,5) fails the
                                        // first part.
                                        if (((roomUser.X == (roomUser2.X - 1)) || (roomUser.X == (roomUser2.X + 1)) || (roomUser.Y == (roomUser2.Y - 1)) || (roomUser.Y == (roomUser2.Y + 1))) && Math.Abs(roomUser.X - roomUser2.X) <= 1 && Math.Abs(roomUser.Y - roomUser2.Y) <= 1)
                                        {
                                            // The direction comes only from the speaker's RotBody,
                                            // not from where the target stands: 0 moves the target
                                            // to Y-1, 2 to X+1, 4 to Y+1 and 6 to X-1. A RotBody
                                            // outside 0 to 7 moves no one, but the push line is
                                            // still said.
                                            if (roomUser2.RotBody == 4)
                                            {
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y + 1));
                                            }
                                            if (roomUser2.RotBody == 0)
                                            {
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y - 1));
                                            }
                                            if (roomUser2.RotBody == 6)
                                            {
                                                roomUser.MoveTo((roomUser.X - 1), roomUser.Y);
                                            }
                                            if (roomUser2.RotBody == 2)
                                            {
                                                roomUser.MoveTo((roomUser.X + 1), roomUser.Y);
                                            }
                                            // Diagonal facings make two MoveTo calls, X first and
                                            // then Y. The second call reads roomUser.X again, so
                                            // the final spot depends on whether MoveTo updates X
                                            // at once.
                                            if (roomUser2.RotBody == 3)
                                            {
                                                roomUser.MoveTo((roomUser.X + 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y + 1));
                                            }
                                            if (roomUser2.RotBody == 1)
                                            {
                                                roomUser.MoveTo((roomUser.X + 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y - 1));
                                            }
                                            if (roomUser2.RotBody == 7)
                                            {
                                                roomUser.MoveTo((roomUser.X - 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y - 1));
                                            }
                                            if (roomUser2.RotBody == 5)
                                            {
                                                roomUser.MoveTo((roomUser.X - 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y + 1));
                                            }
                                            // The push is announced in room chat only when the
                                            // adjacency test passed.
                                            roomUser2.Chat(Session, ("*pushes*" + Params[1] + " *"), false);
                                        }
                                        else
                                        {
                                            Session.SendNotif(Params[1] + " is not in your neighborhood.");
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                    return true;
                                }

                            case "pull":
                                {
                                    if (!Session.GetHabbo().HasFuse("default"))
                                        return false;

                                    // Unlike push, pull keeps its room in the shared room
                                    // variable; the gate, lookups and adjacency test are otherwise
                                    // the same.
                                    room = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);

                                    if (room != null)
                                    {
                                        if (Params[1] == null)
                                        {
                                            Session.SendNotif2("type in a user");
                                            return false;
                                        }

                                        roomUser = room.GetRoomUserByHabbo(Params[1]);

                                        if (roomUser == null)
                                        {
                                            Session.SendNotif2("User: " + Params[1] + " is not in the room.");
                                            return false;
                                        }

                                        RoomUser roomUser2 = room.GetRoomUserByHabbo(Session.GetHabbo().Id);
                                        if (roomUser2 == null)
                                            return false;

                                        if (((roomUser.X == (roomUser2.X + 1)) || (roomUser.X == (roomUser2.X - 1)) || (roomUser.Y == (roomUser2.Y + 1)) || (roomUser.Y == (roomUser2.Y - 1))) && Math.Abs(roomUser.X - roomUser2.X) <= 1 && Math.Abs(roomUser.Y - roomUser2.Y) <= 1)
                                        {
                                            // Every offset is the reverse of push, so the target
                                            // moves against the speaker's facing: 4 gives Y-1, 0
                                            // gives Y+1, 6 gives X+1 and 2 gives X-1. Diagonals
                                            // again make two MoveTo calls, X first.
                                            if (roomUser2.RotBody == 4)
                                            {
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y - 1));

                                            }
                                            if (roomUser2.RotBody == 0)
                                            {
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y + 1));
                                            }
                                            if (roomUser2.RotBody == 6)
                                            {
                                                roomUser.MoveTo((roomUser.X + 1), roomUser.Y);
                                            }
                                            if (roomUser2.RotBody == 2)
                                            {
                                                roomUser.MoveTo((roomUser.X - 1), roomUser.Y);
                                            }
                                            if (roomUser2.RotBody == 3)
                                            {
                                                roomUser.MoveTo((roomUser.X - 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y - 1));
                                            }
                                            if (roomUser2.RotBody == 1)
                                            {
                                                roomUser.MoveTo((roomUser.X - 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y + 1));
                                            }
                                            if (roomUser2.RotBody == 7)
                                            {
                                                roomUser.MoveTo((roomUser.X + 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y + 1));
                                            }
                                            if (roomUser2.RotBody == 5)
                                            {
                                                roomUser.MoveTo((roomUser.X + 1), roomUser.Y);
                                                roomUser.MoveTo(roomUser.X, (roomUser.Y - 1));
                                            }

                                            roomUser2.Chat(Session, ("*pulls " + Params[1] + " *"), false);
                                        }
                                        else
                                        {
                                            Session.SendNotif(Params[1] + " is not in your neighborhood.");
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                    return true;
                                }
                            #endregion Staff/Mod Commands
                            #region User Commands
                            #region Sys Staff

                            case "update_inventory":
                                {
                                    // update_inventory needs fuse_sysadmin and refreshes only the
                                    // speaker's own inventory, through UpdateItems(true).
                                    if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                        return false;

                                    Session.GetHabbo().GetInventoryComponent().UpdateItems(true);
                                    return true;
                                }
                            case "refresh_catalogue":
                            case "update_catalogue":
                                {
                                    // refresh_catalogue and update_catalogue run the same reload.
                                    // Without fuse_sysadmin the speaker gets an error text through
                                    // SendMotd and the result is false.
                                    if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                    {
                                        Session.SendMotd("Due to an unexplained error, the catalogue was not updated!");
                                        return false;
                                    }
                                    else
                                    {
                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            // The catalog is rebuilt from the database inside the
                                            // using block, and InitCache runs after that
                                            // connection is released. Only then is an empty
                                            // message 441 broadcast to every connected client.
                                            FonixEnvironment.GetGame().GetCatalog().Initialize(dbClient);
                                        }

                                        FonixEnvironment.GetGame().GetCatalog().InitCache();

                                        FonixEnvironment.GetGame().GetClientManager().BroadcastMessage(new ServerMessage(441u));
                                    }
                                    return true;
                                }
                            case "voucher":
                                {
                                    if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                        return false;

                                    // voucher takes the value first and the code second; both are
                                    // bound as parameters and inserted with type 'credits'. No
                                    // feedback is sent, and a missing argument throws into the
                                    // outer catch before the insert.
                                    string value = Params[1], code = Params[2];

                                    using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                    {
                                        dbClient.AddParamWithValue("code", code);
                                        dbClient.AddParamWithValue("value", value);
                                        dbClient.query("INSERT INTO  `credit_vouchers` (`code` ,`value` ,`type`) VALUES (@code,  @value,  'credits')");
                                    }
                                    return true;
                                }

                            case "update_catalog":
                                {
                                    // update_catalog repeats update_catalogue step for step, with
                                    // only different error wording.
                                    if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                    {
                                        Session.SendMotd("Sorry, due to an unexplained error, the catalog was not updated!");
                                        return false;
                                    }
                                    else
                                    {
                                        using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                        {
                                            FonixEnvironment.GetGame().GetCatalog().Initialize(dbClient);
                                        }

                                        FonixEnvironment.GetGame().GetCatalog().InitCache();

                                        FonixEnvironment.GetGame().GetClientManager().BroadcastMessage(new ServerMessage(441u));
                                    }
                                    return true;
                                }

                            case "update_bots":
                                {
                                    if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                        return false;

                                    // update_bots needs fuse_sysadmin and asks the bot manager to
                                    // load the bots again.
                                    FonixEnvironment.GetGame().GetBotManager().LoadBots();


                                    return true;
                                }
                            #endregion Sys Staff


                            case "summon":
                                // summon needs fuse_admin; an unknown name is reported and returns
                                // true.
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                if (TargetClient == null)
                                {
                                    Session.SendNotif2("User not found");
                                    return true;
                                }


                                // The target's RoomUser is taken from the target's own room and
                                // used only to reach the target's client. If the target has no
                                // room, this line or the call below fails and the command ends
                                // with true and no message.
                                roomUser = FonixEnvironment.GetGame().GetRoomManager().GetRoom(TargetClient.GetHabbo().CurrentRoomId).GetRoomUserByHabbo(TargetClient.GetHabbo().Id);
                                try
                                {
                                    Room sroom = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);
                                    // The target's message handler prepares the speaker's current
                                    // room for the target, which brings the target over; any
                                    // failure here is swallowed.
                                    roomUser.GetClient().GetMessageHandler().PrepareRoomForUser(sroom.RoomId, "");
                                }
                                catch (Exception ex) { }

                                return true;

                            case "follow":
                                // follow is the reverse of summon and needs the "default" fuse.
                                if (!Session.GetHabbo().HasFuse("default"))
                                    return false;

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                // RoomTarget is the speaker's own room. It is needed because the
                                // speaker's RoomUser is the handle to the speaker's client; the
                                // target's room is fetched further down.
                                Room RoomTarget = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);
                                if (RoomTarget == null)
                                {
                                    Session.SendNotif2("Error");
                                    return true;
                                }
                                else if (TargetClient == null)
                                {
                                    Session.SendNotif2("User not found");
                                    return true;
                                }
                                roomUser = RoomTarget.GetRoomUserByHabbo(Session.GetHabbo().Id);
                                if (roomUser == null)
                                    return false;

                                try
                                {
                                    // The target's room is prepared for the speaker. If fetching
                                    // or using that room throws, the speaker is told the user is
                                    // not in a room.
                                    Room sroom = FonixEnvironment.GetGame().GetRoomManager().GetRoom(TargetClient.GetHabbo().CurrentRoomId);
                                    roomUser.GetClient().GetMessageHandler().PrepareRoomForUser(sroom.RoomId, "");
                                }
                                catch (Exception ex)
                                {
                                    Session.SendNotif2("The user is not in a room.");
                                }

                                return true;



                            case "coords":
                                // coords has no permission check beyond the rank above 1.
                                Room room1 = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);

                                if (room1 == null)
                                    return false;

                                roomUser = room1.GetRoomUserByHabbo(Session.GetHabbo().Id);

                                if (roomUser == null)
                                    return false;

                                // Reports the speaker's position, height and body rotation, plus
                                // the game-map value stored for the speaker's tile.
                                Session.SendNotif2("X: " + roomUser.X + " - Y: " + roomUser.Y + " - Z: " + roomUser.Z + " - Rot: " + roomUser.RotBody + ", sqState: " + room1.GetGameMap[roomUser.X, roomUser.Y] + "");
                                return true;


                            case "override":
                                Room gRoom = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);

                                // Allowed with rights in the current room or at rank 4 or higher,
                                // but a room is still required: a rank-4 speaker outside any room
                                // reaches return false.
                                if (((gRoom != null) && gRoom.CheckRights(Session, true)) || (Session.GetHabbo().Rank >= 4))
                                {
                                    if (gRoom != null)
                                    {
                                        roomUser = gRoom.GetRoomUserByHabbo(Session.GetHabbo().Id);
                                        if (roomUser == null)
                                            return false;

                                        // Flips AllowOverride on the speaker only; GenerateMaps
                                        // runs after the flag has changed.
                                        if (roomUser.AllowOverride)
                                        {
                                            roomUser.AllowOverride = false;
                                            Session.SendNotif2("Walking override disabled.");
                                        }
                                        else
                                        {
                                            roomUser.AllowOverride = true;
                                            Session.SendNotif2("Walking override enabled.");
                                        }

                                        gRoom.GenerateMaps();
                                        return true;
                                    }
                                }
                                return false;

                            case "coins":
                                // coins needs fuse_sysadmin; Params[1] names an online user and
                                // Params[2] the amount.
                                if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                    return false;
                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);

                                if (TargetClient != null)
                                {
                                    int NewCredits;

                                    // TryParse accepts negative amounts, so "coins bob -50" lowers
                                    // the balance by 50, and a non-numeric amount only prompts. A
                                    // missing amount throws on Params[2] into the outer catch.
                                    if (int.TryParse(Params[2], out NewCredits))
                                    {
                                        // The in-memory balance changes first, and
                                        // UpdateCreditsBalance is called after it.
                                        TargetClient.GetHabbo().Credits += NewCredits;
                                        TargetClient.GetHabbo().UpdateCreditsBalance();
                                        TargetClient.SendNotif(Session.GetHabbo().Username + " has awarded you " + NewCredits + " credits!");

                                        Session.SendNotif2("Credit balance updated successfully.");
                                    }

                                    else
                                    {
                                        Session.SendNotif2("Please send a valid amount of credits.");
                                    }
                                }

                                else
                                {
                                    Session.SendNotif2("User could not be found.");
                                }

                                return true;


                            case "poll":

                                // poll needs fuse_admin. The question is the rest of the line
                                // after "poll " (five characters), so "poll Enjoying it?" gives
                                // "Enjoying it?".
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                ServerMessage poll2 = new ServerMessage(79u);
                                poll2.AppendStringWithBreak(Input.Substring(5));
                                poll2.AppendInt32(5);
                                poll2.AppendInt32(133333);
                                // The first option's label is built from the retro.name config
                                // entry; the other labels are fixed text.
                                poll2.AppendStringWithBreak(FonixEnvironment.GetConfig().data["retro.name"] + " Good");
                                poll2.AppendInt32(2);
                                poll2.AppendStringWithBreak("Very Good");
                                poll2.AppendInt32(3);
                                poll2.AppendStringWithBreak("Good");
                                poll2.AppendInt32(4);
                                poll2.AppendStringWithBreak("Bad");
                                poll2.AppendInt32(5);
                                poll2.AppendStringWithBreak("Very Bad");
                                poll2.AppendInt32(6);
                                poll2.AppendStringWithBreak("No Help At All");
                                // The poll goes only to the speaker's current room. Outside a room
                                // CurrentRoom is null, and the send throws into the outer catch.
                                Session.GetHabbo().CurrentRoom.SendMessage(poll2);
                                return true;

                            case "pixels":
                                #region Rank Handle
                                // pixels is gated by rank 4 or higher rather than by a fuse.
                                // Otherwise it mirrors coins, adding to ActivityPoints and calling
                                // UpdateActivityPointsBalance(true).
                                if (Session.GetHabbo().Rank < 4)
                                    return false;

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);

                                if (TargetClient != null)
                                {
                                    int NewPixels;

                                    if (int.TryParse(Params[2], out NewPixels))
                                    {
                                        TargetClient.GetHabbo().ActivityPoints += NewPixels;
                                        TargetClient.GetHabbo().UpdateActivityPointsBalance(true);
                                        TargetClient.SendNotif(Session.GetHabbo().Username + " has awarded you " + NewPixels + " Pixels!");

                                        Session.SendNotif2("Pixels balance updated successfully.");
                                    }

                                    else
                                    {
                                        Session.SendNotif2("Please send a valid amount of pixels.");
                                    }
                                }

                                else
                                {
                                    Session.SendNotif2("User could not be found.");
                                }

                                return true;
                            #endregion

                            case "ha":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                // The text is everything after "ha " (three characters); "ha
                                // Maintenance soon" broadcasts "Maintenance soon".
                                string almsg = Input.Substring(3);

                                // When the config entry emu.ha.alerts is "1", the alert and the
                                // sender's name are also written to the console with a short time
                                // stamp.
                                if (FonixEnvironment.GetConfig().data["emu.ha.alerts"] == "1")
                                {
                                    Console.WriteLine("[" + DateTime.Now.ToShortTimeString() + "]" + almsg);
                                    Console.WriteLine("-" + Session.GetHabbo().Username);
                                }


                                // Message 808 carries a title line, then the text with a line
                                // holding the sender's name, and goes to every connected client.
                                ServerMessage postit = new ServerMessage(808u);
                                postit.Init(808u);
                                postit.AppendStringWithBreak("Notice from Hotel Management");
                                postit.AppendStringWithBreak(almsg + "\r\n-" + Session.GetHabbo().Username + "");

                                FonixEnvironment.GetGame().GetClientManager().BroadcastMessage(postit);

                                return true;



                            case "hotelalert":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                // The text starts after "hotelalert " (ten letters plus a space,
                                // 11 characters); otherwise the broadcast is the same as ha.
                                string Message = Input.Substring(11);
                                Username = Session.GetHabbo().Username;

                                if (FonixEnvironment.GetConfig().data["emu.ha.alerts"] == "1")
                                {
                                    Console.WriteLine("[" + DateTime.Now.ToShortTimeString() + "]" + Message);
                                    Console.WriteLine("-" + Username);
                                }

                                ServerMessage PostIt = new ServerMessage(808u);
                                PostIt.Init(808u);
                                PostIt.AppendStringWithBreak("Notice from Hotel Management");
                                PostIt.AppendStringWithBreak(Message + "\r\n-" + Session.GetHabbo().Username + "");

                                FonixEnvironment.GetGame().GetClientManager().BroadcastMessage(PostIt);
                                return true;

                            case "hal":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                // hal treats the first argument as a URL and sends it as its own
                                // field of message 161.
                                string AlertUrl = Params[1];
                                // Input loses its first three characters and then every occurrence
                                // of the URL text. So "hal example-page Server news" leaves "
                                // Server news", with two leading spaces. Input is overwritten
                                // here, and nothing after this case reads it.
                                Input = Input.Substring(3).Replace(AlertUrl, "");
                                string AlertText = Input;

                                ServerMessage UrlAlert = new ServerMessage(161u);
                                UrlAlert.AppendStringWithBreak("Notice from Hotel Management:\r\n" + AlertText + "\r\n-" + Session.GetHabbo().Username);
                                UrlAlert.AppendStringWithBreak(AlertUrl);

                                FonixEnvironment.GetGame().GetClientManager().BroadcastMessage(UrlAlert);
                                return true;

                            case "sm":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;
                                // sm works like ha but is signed "-Hotel Staff" instead of the
                                // sender's name, and it skips console logging.
                                string chat = Input.Substring(3);

                                ServerMessage postit1 = new ServerMessage(808u);
                                postit1.Init(808u);
                                postit1.AppendStringWithBreak("Notice from Hotel Management");
                                postit1.AppendStringWithBreak(chat + "\r\n-Hotel Staff");
                                FonixEnvironment.GetGame().GetClientManager().BroadcastMessage(postit1);

                                return true;



                            case "freeze":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;
                                #region Freeze
                                // freeze flips Freezed on the named user in the speaker's current
                                // room. An unknown name changes nothing, and having no current
                                // room throws into the outer catch.
                                roomUser = Session.GetHabbo().CurrentRoom.GetRoomUserByHabbo(Params[1]);
                                if (roomUser != null)
                                    roomUser.Freezed = !roomUser.Freezed;
                                #endregion Freeze
                                return true;

                            case "roommute":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                // roommute flips RoomMuted on the speaker's current room.
                                if (Session.GetHabbo().CurrentRoom.RoomMuted)
                                    Session.GetHabbo().CurrentRoom.RoomMuted = false;
                                else
                                    Session.GetHabbo().CurrentRoom.RoomMuted = true;

                                return true;

                            case "setspeed":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                try
                                {
                                    // A missing or non-numeric speed is reported by the local
                                    // catch.
                                    Session.GetHabbo().CurrentRoom.SetSpeed(int.Parse(Params[1]));
                                }
                                catch { Session.SendNotif2("Numbers only!"); }

                                return true;

                            case "masscredits":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                try
                                {
                                    // masscredits gives the amount to every online client through
                                    // the client manager, and a bad number is reported by the
                                    // local catch.
                                    int value = int.Parse(Params[1]);
                                    FonixEnvironment.GetGame().GetClientManager().GiveAllOnlineCredits(value);

                                }
                                catch { Session.SendNotif2("Input must be a number"); }

                                return true;
                            case "globalcredits":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                try
                                {
                                    // globalcredits parses once and gives the amount to online
                                    // clients in memory. It then adds the amount in the database
                                    // only to rows marked online = '0', so the users covered by
                                    // the first call are left out of the SQL update. A parse
                                    // failure skips both steps.
                                    int value = int.Parse(Params[1]);
                                    FonixEnvironment.GetGame().GetClientManager().GiveAllOnlineCredits(value);

                                    using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                    {
                                        dbClient.query("UPDATE users SET credits = credits + " + value + " WHERE online = '0'");
                                    }
                                }
                                catch { Session.SendNotif2("Input must be a number"); }

                                return true;

                            case "roombadge":
                                if (!Session.GetHabbo().HasFuse("fuse_admin")
                                    || Session.GetHabbo().CurrentRoom == null)
                                    return false;

                                // roombadge gives badge Params[1] to each real user in the current
                                // room; null slots, bots and users without a client or user object
                                // are skipped.
                                for (int i = 0; i < Session.GetHabbo().CurrentRoom.UserList.Length; i++)
                                {
                                    // The try sits inside the loop, so each failure is reported
                                    // with the exception text and the loop goes on. With no badge
                                    // argument, each real user throws on Params[1], giving one
                                    // error notice per user.
                                    try
                                    {
                                        RoomUser userToBadge = Session.GetHabbo().CurrentRoom.UserList[i];
                                        if (userToBadge != null && userToBadge.IsBot == false && userToBadge.GetClient() != null && userToBadge.GetClient().GetHabbo() != null)
                                            userToBadge.GetClient().GetHabbo().GetBadgeComponent().GiveBadge(Params[1], true);
                                    }
                                    catch (Exception ex) { Session.SendNotif2("Error: " + ex.ToString()); }
                                }


                                return true;

                            case "massbadge":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                // massbadge passes the badge code to the client manager, which
                                // gives it to all online users.
                                FonixEnvironment.GetGame().GetClientManager().GiveAllOnlineBadge(Params[1]);
                                return true;

                            case "mimic":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                    return false;

                                #region Mimic
                                // mimic needs fuse_admin; the target must be online and the
                                // speaker must have a current room, otherwise the result is false.
                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                if (TargetClient == null)
                                    return false;
                                Room room5 = Session.GetHabbo().CurrentRoom;
                                if (room5 == null)
                                    return false;

                                // The speaker's RoomUser is found by username to supply the
                                // VirtualId sent in message 266.
                                RoomUser roomUserYou = room5.GetRoomUserByHabbo(Session.GetHabbo().Username);

                                // Inside a room the new look is also sent to the room, with the
                                // VirtualId, the target's look, the target's gender lowercased and
                                // the speaker's own motto. Outside a room only the stored Look
                                // changes. No database write happens in either case.
                                if (Session.GetHabbo().InRoom)
                                {
                                    Session.GetHabbo().Look = TargetClient.GetHabbo().Look;


                                    ServerMessage Message5 = new Dallatro.Messages.ServerMessage(266u);
                                    Message5.AppendInt32(roomUserYou.VirtualId);
                                    Message5.AppendStringWithBreak(TargetClient.GetHabbo().Look);
                                    Message5.AppendStringWithBreak(TargetClient.GetHabbo().Gender.ToLower());
                                    Message5.AppendStringWithBreak(Session.GetHabbo().Motto);

                                    room5.SendMessage(Message5);
                                }
                                else
                                {
                                    Session.GetHabbo().Look = TargetClient.GetHabbo().Look;
                                }
                                #endregion Mimic

                                Session.SendNotif2("You now look like " + TargetClient.GetHabbo().Username + " :)");
                                return true;

                            case "userinfo":
                                if (!Session.GetHabbo().HasFuse("fuse_admin"))
                                {
                                    return false;
                                }

                                string username = Params[1];

                                // UserFound starts true and is cleared only when the name is not
                                // online, so it reports being online, not existing.
                                bool UserFound = true;

                                // An empty token takes this branch, as in "userinfo  bob" with two
                                // spaces.
                                if (String.IsNullOrEmpty(username))
                                {
                                    Session.SendNotif2("Please enter a username");
                                    return true;
                                }


                                GameClient TargetClient1 = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(username);
                                Habbo TargetUser = null;

                                if (TargetClient1 == null)
                                {
                                    UserFound = false;
                                    // Offline users are loaded by name through the authenticator,
                                    // and a null result means no such user was found.
                                    TargetUser = Dallatro.HabboHotel.Users.Authenticator.Authenticator.GetHabboViaUsername(username);

                                }
                                else
                                {
                                    TargetUser = TargetClient1.GetHabbo();
                                }

                                if (TargetUser == null)
                                {
                                    Session.SendNotif2("Unable to find user " + Params[1]);
                                    return true;
                                }
                                StringBuilder builder = new StringBuilder();

                                #region Room

                                // The room block is added only when the user object has a current
                                // room; otherwise builder stays empty.
                                if (TargetUser.CurrentRoom != null)
                                {
                                    builder.Append(" - ROOM INFORMATION FOR ROOMID: " + TargetUser.CurrentRoom.RoomId + " - \r");
                                    builder.Append("Owner: " + TargetUser.CurrentRoom.Owner + "\r");
                                    builder.Append("Room name: " + TargetUser.CurrentRoom.Name + "\r");
                                    builder.Append("Users in room: " + TargetUser.CurrentRoom.UserCount + "/" + TargetUser.CurrentRoom.UsersMax);
                                }
                                #endregion
                                // One notice carries the rank, online flag, id, room id, motto,
                                // credits and mute flag, separated by \r, followed by the room
                                // block.
                                Session.SendNotif2("User information for user: " + username + ":\rRank: " + TargetUser.Rank + " \rUser online: " + UserFound.ToString() + " \rUserID: " + TargetUser.Id + " \rVisiting room: " + TargetUser.CurrentRoomId + " \rUser motto: " + TargetUser.Motto + " \rUser credits: " + TargetUser.Credits + " \rUser muted: " + TargetUser.Muted.ToString() + "\r\r\r" + builder.ToString());
                                return true;

                            case "givebadge":
                                if (!Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                    return false;

                                // givebadge needs fuse_sysadmin. Only online users are found, and
                                // an unknown name gets the notice and false rather than true.
                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);

                                if (TargetClient == null)
                                {
                                    Session.SendNotif2("User: " + Params[1] + " could not be found in the database.\rPlease try your request again.");
                                    return false;
                                }

                                // The badge code is passed through FilterInjectionChars before
                                // GiveBadge receives it.
                                TargetClient.GetHabbo().GetBadgeComponent().GiveBadge(FonixEnvironment.FilterInjectionChars(Params[2]), true);
                                return true;


                            case "invisible":
                                {
                                    // invisible needs fuse_ban and flips SpectatorMode on the
                                    // speaker; the notice tells the speaker to reload the room.
                                    if (!Session.GetHabbo().HasFuse("fuse_ban"))
                                        return false;

                                    if (Session.GetHabbo().SpectatorMode)
                                    {
                                        Session.GetHabbo().SpectatorMode = false;
                                        Session.SendNotif2("Invisible mode disabled. Reload the room to apply changes.");
                                    }
                                    else
                                    {
                                        Session.GetHabbo().SpectatorMode = true;
                                        Session.SendNotif2("Invisible mode enabled. Reload the room to apply changes.");
                                    }
                                    return true;
                                }

                            case "ban":
                                {
                                    if (!Session.GetHabbo().HasFuse("fuse_ban"))
                                        return false;

                                    TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                    if (TargetClient == null)
                                    {
                                        Session.SendNotif2("User not found.");
                                        return true;
                                    }

                                    // Targets of equal or higher rank are refused, so a speaker
                                    // can ban only strictly lower ranks.
                                    if (TargetClient.GetHabbo().Rank >= Session.GetHabbo().Rank)
                                    {
                                        Session.SendNotif2("You are not allowed to ban that user.");
                                        return true;
                                    }

                                    // Time stays 0 when the second argument is not a number, since
                                    // only FormatException is caught here. A missing argument or a
                                    // value too large for int throws other exceptions into the
                                    // outer catch.
                                    int Time = 0;

                                    try
                                    {
                                        Time = int.Parse(Params[2]);
                                    }
                                    catch (FormatException) { }

                                    // Values of 600 or less are refused, so 601 seconds is the
                                    // shortest accepted ban, and a failed parse lands here through
                                    // Time = 0.
                                    if (Time <= 600)
                                    {
                                        Session.SendNotif2("Ban time is in seconds and must be at least than 600 seconds (ten minutes). For more specific preset ban times, use the mod tool.");
                                        return true;
                                    }

                                    // The reason is everything from the fourth token: "ban bob
                                    // 3600 spamming the room" bans for 3600 with the reason
                                    // "spamming the room".
                                    FonixEnvironment.GetGame().GetBanManager().BanUser(TargetClient, Session.GetHabbo().Username, Time, MergeParams(Params, 3), false);
                                    return true;
                                }

                            case "superban":
                                {
                                    // superban needs fuse_superban and runs the same online and
                                    // rank checks as ban. It reads no time argument and takes the
                                    // reason from the third token on.
                                    if (!Session.GetHabbo().HasFuse("fuse_superban"))
                                        return false;

                                    TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                    if (TargetClient == null)
                                    {
                                        Session.SendNotif2("User not found.");
                                        return true;
                                    }

                                    if (TargetClient.GetHabbo().Rank >= Session.GetHabbo().Rank)
                                    {
                                        Session.SendNotif2("You are not allowed to ban that user.");
                                        return true;
                                    }

                                    // A fixed 360000000.0 is passed as the length.
                                    FonixEnvironment.GetGame().GetBanManager().BanUser(TargetClient, Session.GetHabbo().Username, 360000000.0, MergeParams(Params, 2), false);
                                    return true;
                                }

                            case "roomkick":
                                // roomkick needs fuse_roomkick and removes from the speaker's room
                                // every non-bot user ranked lower than the speaker.
                                if (!Session.GetHabbo().HasFuse("fuse_roomkick"))
                                    return false;

                                room = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);

                                if (room != null)
                                {
                                    bool skipAlert = true;

                                    // All text after the command is the alert. An empty alert
                                    // leaves skipAlert true, so users are removed without the
                                    // notice, and skipAlert is also passed on to
                                    // RemoveUserFromRoom.
                                    string alert = MergeParams(Params, 1);

                                    if (alert.Length > 0)
                                        skipAlert = false;

                                    for (int i = 0; i < room.UserList.Length; i++)
                                    {
                                        RoomUser userToKick = room.UserList[i];
                                        if (userToKick == null || userToKick.IsBot) continue;

                                        // Only strictly lower ranks are removed; the speaker and
                                        // equal or higher ranks stay.
                                        if (userToKick.GetClient().GetHabbo().Rank < Session.GetHabbo().Rank)
                                        {
                                            if (!skipAlert) userToKick.GetClient().SendNotif2("You have been kicked by an moderator: " + alert);
                                            room.RemoveUserFromRoom(userToKick.GetClient(), true, skipAlert);
                                        }
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                                return true;

                            case "roomalert":
                                // roomalert sends the text after the command to every non-bot user
                                // in the speaker's room, the speaker included.
                                if (!Session.GetHabbo().HasFuse("fuse_roomalert"))
                                    return false;

                                room = FonixEnvironment.GetGame().GetRoomManager().GetRoom(Session.GetHabbo().CurrentRoomId);

                                if (room != null)
                                {
                                    string Alert = MergeParams(Params, 1);
                                    for (int i = 0; i < room.UserList.Length; i++)
                                    {
                                        RoomUser userToReceiveAlert = room.UserList[i];
                                        if (userToReceiveAlert == null || userToReceiveAlert.IsBot) continue;

                                        userToReceiveAlert.GetClient().SendNotif(Alert);
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                                return true;

                            case "mute":
                                if (!Session.GetHabbo().HasFuse("fuse_mute"))
                                    return false;

                                // mute works only on online users ranked below the speaker; unmute
                                // below makes no rank comparison.
                                Username = Params[1];

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Username);

                                if (TargetClient != null && TargetClient.GetHabbo() != null)
                                {
                                    if (TargetClient.GetHabbo().Rank < Session.GetHabbo().Rank)
                                        TargetClient.GetHabbo().Mute();
                                    else
                                        Session.SendNotif2("You are not allowed to (un)mute that user.");
                                }
                                else
                                    Session.SendNotif2("Could not find user: " + Username);

                                return true;

                            case "unmute":
                                if (!Session.GetHabbo().HasFuse("fuse_mute"))
                                    return false;

                                Username = Params[1];

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Username);

                                if (TargetClient != null && TargetClient.GetHabbo() != null)
                                    TargetClient.GetHabbo().Unmute();
                                else
                                    Session.SendNotif2("Could not find user: " + Username);

                                return true;

                            case "alert":
                                if (!Session.GetHabbo().HasFuse("fuse_alert"))
                                    return false;

                                Username = Params[1];

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Username);

                                // alert sends the text from the third token on to an online user;
                                // the second SendNotif argument is whether the speaker holds
                                // fuse_admin.
                                if (TargetClient != null)
                                    TargetClient.SendNotif(MergeParams(Params, 2), Session.GetHabbo().HasFuse("fuse_admin"));
                                else
                                    Session.SendNotif2("Could not find user: " + Username);

                                return true;

                            case "softkick":
                            case "kick":
                                // kick and softkick run identical code and need fuse_kick.
                                if (!Session.GetHabbo().HasFuse("fuse_kick"))
                                    return false;

                                Username = Params[1];

                                TargetClient = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Username);

                                if (TargetClient == null)
                                {
                                    Session.SendNotif2("Could not find user: " + Username);
                                    return true;
                                }

                                // The speaker must strictly outrank the target.
                                if (Session.GetHabbo().Rank <= TargetClient.GetHabbo().Rank)
                                {
                                    Session.SendNotif2("You are not allowed to kick that user.");
                                    return true;
                                }

                                // A CurrentRoomId below 1 is taken to mean the target is in no
                                // room.
                                if (TargetClient.GetHabbo().CurrentRoomId < 1)
                                {
                                    Session.SendNotif2("That user is not in a room and can not be kicked.");
                                    return true;
                                }

                                Room targetRoom = FonixEnvironment.GetGame().GetRoomManager().GetRoom(TargetClient.GetHabbo().CurrentRoomId);

                                // If the id does not resolve to a room, nothing happens and true
                                // is still returned. Otherwise the target is removed first and
                                // then told the reason; "kick bob too loud" gives the reason "too
                                // loud".
                                if (targetRoom != null)
                                {
                                    targetRoom.RemoveUserFromRoom(TargetClient, true, false);
                                    if (Params.Length > 2)
                                        TargetClient.SendNotif2("A moderator has kicked you from the room for the following reason: " + MergeParams(Params, 2));
                                    else
                                        TargetClient.SendNotif2("A moderator has kicked you from the room.");
                                }
                                return true;
                                #endregion
                        }
                    }

                    // Third stage: reached at every rank whenever the earlier stages did not
                    // return, again on the lowercased name.
                    switch (Params[0].ToLower())
                    {
                            #region Everyone Commands
                            case "empty":
                                // empty needs an argument and fuse_sysadmin, and without either
                                // the result is false. An online target's inventory is cleared
                                // through its component; an offline one by deleting rows from
                                // user_items.
                                if (Params.Length > 1)
                                {
                                    if (Session.GetHabbo().HasFuse("fuse_sysadmin"))
                                    {
                                        GameClient cli = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Params[1]);
                                        if (cli != null)
                                        {
                                            cli.GetHabbo().GetInventoryComponent().ClearItems();
                                            Session.SendNotif2("Inventory cleared! (Database and cache)");
                                        }
                                        else
                                        {
                                            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                            {
                                                dbClient.AddParamWithValue("username", Params[1]);
                                                // The user id comes from a username lookup bound as
                                                // a parameter. A result that int.Parse cannot read
                                                // throws into the outer catch before the delete
                                                // runs.
                                                dbClient.query("DELETE FROM user_items WHERE user_id = '" + int.Parse(dbClient.query_string("SELECT id FROM users WHERE username = @username")) + "';");
                                                Session.SendNotif2("Inventory cleared!");
                                            }
                                            return true;
                                        }
                                        return false;
                                    }
                                }

                                return false;

                            case "commands":
                            case "cmds":
                            case "cmd":
                                {
                                    string list = "Your commands:\r";

                                    // The help text is built in rank tiers of 7, 6 and 5, and each
                                    // tier also meets the lower thresholds, so a rank-7 speaker
                                    // sees all three blocks. The list is text only; whether a
                                    // command runs is decided by the fuse and rank checks in the
                                    // cases above.
                                    if (Session.GetHabbo().Rank >= 7)
                                    {
                                        list += ":update_catalogue\r";
                                        list += ":update_inventory\r";
                                        list += ":update_bots\r";
                                        list += ":update_catalog\r";
                                        list += ":giverank <Username> <Rank> - Gives a user a rank\r";
                                        list += ":say <Username> <Text> - Makes a user say <TEXT>\r";
                                        list += ":summon\r";
                                        list += ":poll <poll text> sends a mass poll\r";
                                        list += ":unload <room id>\r";
                                        list += ":shutdown - Cierra y Aplica Los Cambios Al Emulador\r";
                                        list += ":coins - <usuario> <cantidad>\r";
                                        list += ":update_catalogue - Actualiza el catálogo\r";
                                        list += ":masscredits <cantidad> Dar Créditos A Todos Los Online\r";
                                        list += ":globalcredits <cantidad> Dar Créditos a TODOS\r";
                                        list += ":roombadge <PlacaID> Dar Placa a todos en la sala\r";
                                        list += ":massbadge <PlacaID> Dar Placa a todos los online\r";
                                        list += ":giverank <Username> Makes a user rank7!!!\r";
                                        list += ":userinfo <usuario> Información\r";
                                        list += ":givebadge <usuario> <PlacaID>\r";
                                    }
                                    if (Session.GetHabbo().Rank >= 6)
                                    {
                                        list += ":givedrink <username> <id>\r";
                                        list += ":ha <Message>\r";
                                        list += ":hal / :hotelalert <URL> <Message>";
                                        list += ":superban <Usuario> <Razón>\r";
                                        list += ":roomkick <Razón>\r";
                                    }
                                    if (Session.GetHabbo().Rank >= 5)
                                    {
                                        list += ":ban <Usuario> <tiempo> <razón>\r";
                                        list += ":roomalert <Mensaje>\r";
                                        list += ":alert <Usuario> <Mensaje>\r";
                                        list += ":mute <Usuario>\r";
                                        list += ":unmute <Usuario>\r";
                                        list += ":kick <Usuario> [Razón]\r";
                                        list += ":roommute - Silenciar/Desilenciar La Sala";
                                    }
                                    // These entries are appended at every rank.
                                    list += ":whoson/:whosonline/:online - Who is Online?\r";
                                    list += ":effects Shows a dialog of all available effects!\r";
                                    list += ":pull <Username> Pulls selected user!!!!\r";
                                    list += ":pickall - Picks up all furni in a room\r";
                                    list += ":unload - Kicks all users no matter what rank out of your room\r";
                                    list += ":commands - This message\r";
                                    list += ":about - The Emulator Infomation\r";
                                    list += ":override - Walk wherever you want\r";
                                    list += ":coords - Coordinates of where you are\r";
                                    list += ":disablediagonal - Disables diagonal walking for the room\r";
                                    list += ":setmax <amount> Maximum update Users In Room\r";
                                    list += ":addhorse - <Name> Replaces ur specified pet to a horse\r";
                                    list += ":addbunny - <Name> Replaces ur specified pet to a bunny\r";
                                    list += ":adddep - <Name> Replaces ur specified pet to a depressed bunny\r";
                                    list += ":addluv - <Name> Replaces ur specified pet to a love bunny\r";
                                    list += ":addevils - <Name> Replaces ur specified pet to a evil bunny\r";
                                    list += ":addpigeon - <Name> Replaces ur specified pet to a evil pigeon\r";
                                    list += ":addgood - <Name> Replaces ur specified pet to a good pigeon\r";
                                    list += ":addplant - <Name> Replaces ur specified pet to a monster plant\r";
                                    list += ":addmonkey - <Name> Replaces ur specified pet to a monkey\r";
                                    list += ":enable <EffectID> - Enables an effect";
                                    list += ":empty - Empty inventory (Less Pets)";
                                    // The list is shown through SendMotd rather than a notice.
                                    Session.SendMotd(list);
                                    return true;
                                }

                            case "information":
                                {
                                    // information reports only the speaker's own name, credits,
                                    // pixels, rank and respect.
                                    string MyName = Session.GetHabbo().Username;
                                    int MyCredits = Session.GetHabbo().Credits;
                                    int MyPixels = Session.GetHabbo().ActivityPoints;
                                    uint MyRank = Session.GetHabbo().Rank;
                                    int MyRespect = Session.GetHabbo().Respect;

                                    Session.SendNotif2("Your Habbo name is: " + MyName + "\r\ryou have " + MyCredits + " credits\r\ryou have " + MyPixels + " pixels\r\rYour current rank is " + MyRank + "\r\rand you haves " + MyRespect + " respect(s)\r\r");
                                    return true;
                                }


                            case "stats":
                            case "server":
                            case "info":
                            case "details":
                            case "about":
                                {
                                    // The studio.username config value is copied into the
                                    // speaker's Xapp field. It is replaced by "(Cracked)" when it
                                    // equals "Crack", and then shown as the licensee line.
                                    string s = FonixEnvironment.GetConfig().data["studio.username"];
                                    if (FonixEnvironment.GetConfig().data["studio.username"] == "Crack")
                                    {
                                        Session.GetHabbo().Xapp = "(Cracked)";
                                    }
                                    else
                                    {
                                        Session.GetHabbo().Xapp = s;

                                    }

                                    string Licensee = Session.GetHabbo().Xapp;
                                    // Uptime is the time since the recorded server start, shown by
                                    // its Days, Hours and Minutes parts: 26 h 30 min appears as 1
                                    // day(s), 2 hour(s) and 30 minute(s).
                                    TimeSpan Uptime = (DateTime.Now - FonixEnvironment.ServerStarted);
                                    // Also lists connected clients, loaded rooms, database
                                    // connections and the static created-rooms count.
                                    Session.SendNotif2("Fonix Emulator 3.0\r\r\rServer status:"
                                        + "Time Server: " + Uptime.Days + " day(s), " + Uptime.Hours + " hour(s) and " + Uptime.Minutes + " minute(s)\r"
                                        + "Users Online: " + FonixEnvironment.GetGame().GetClientManager().ClientCount + "\r"
                                        + "Loaded Rooms: " + FonixEnvironment.GetGame().GetRoomManager().LoadedRoomsCount + "\r"
                                        + "Connections to database: " + FonixEnvironment.GetDatabase().ConnectionCount + "\r"
                                        + "Created Rooms: " + RoomManager.CreatedRoomsCount + "\r"
                                        + "Fonix Emulador 3.8.1\r"
                                        + "Powered by Northbeam Labs\r"
                                        + "Licensed to: " + Licensee);

                                    return true;
                                }

                            case "roominfo":
                                StringBuilder roomUserInfo = new StringBuilder();

                                // roominfo writes one line per occupied user slot of the speaker's
                                // current room, bots included. With no current room the loop
                                // throws into the outer catch.
                                for (int i = 0; i < Session.GetHabbo().CurrentRoom.UserList.Length; i++)
                                {
                                    RoomUser User = Session.GetHabbo().CurrentRoom.UserList[i];
                                    if (User == null) continue;
                                    roomUserInfo.Append("UserID/name: " + User.HabboId + " RoomUID: " + User.InternalRoomID + " PrivateID: " + User.VirtualId + " IsBot:" + User.IsBot.ToString() + " X: " + User.X + " Y: " + User.Y + " Z: " + User.Z + " \r\r");
                                }

                                Session.SendNotif(roomUserInfo.ToString());
                                return true;

                            case "whosonline":
                            case "online":
                                #region Online Players

                                // whosonline and online read the online = '1' flag from the users
                                // table rather than the in-memory client list, so the count
                                // follows the database.
                                DataTable OnlinePlayers = new DataTable("online");

                                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                                {
                                    // The SQL_NO_CACHE hint keeps the result from being served
                                    // from the database's query cache.
                                    OnlinePlayers = dbClient.query_read("SELECT SQL_NO_CACHE username FROM users WHERE online = '1';");
                                }

                                // The header holds the row count, followed by one username per
                                // line.
                                string msg = "Users online (" + OnlinePlayers.Rows.Count + "):\r";

                                foreach (DataRow dRow in OnlinePlayers.Rows)
                                {
                                    msg += dRow["username"] + "\r";
                                }

                                Session.SendNotif(msg);

                                #endregion
                                return true;

                                #endregion
                    }
                    // Reached when no case in any stage matched the command name.
                    return false;
            }
            catch
            {

            }
            // Reached only after the catch-all has swallowed an exception, so every failure inside
            // the try reports true.
            return true;
        }
    }
}
