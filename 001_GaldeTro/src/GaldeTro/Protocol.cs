// The numbers of the client's requests: Message.Type (the first argument of Core.CreateMessage)
// and Message.SubType (the second). Two names for one request share one number.

/// <summary>Type 1: account requests.</summary>
public static class Protos
{
    /// <summary>
    /// PartCode.LAR is the Type value for account requests. Like every value here it is a const, so
    /// callers compile the number in, and changing it means rebuilding them.
    /// </summary>
    public static class PartCode
    {
        public const int LAR = 1;
    }

    /// <summary>
    /// SubTypes sent under PartCode.LAR; the values defined here run from 3 to 9.
    /// </summary>
    public static class ActionCode
    {
        public const int LOGIN_SEND_VERIFY_EMAIL_REQUEST = 3;
        public const int LOGIN_REGISTER_REQUEST = 4;
        public const int LOGIN_RESET_REQUEST = 5;
        public const int LOGIN_FIND_PASSWORD_PART = 6;
        public const int LOGIN_DETECT_ACCOUNT_REQUEST = 7;
        public const int DEFINE_NAME_REQUEST = 8;
        public const int LOGIN_RESQUEST = 9;
    }
}

/// <summary>Type 4: menu and lobby requests.</summary>
public static class RequestTitle
{
    public const int Other = 4;
}

public static class MenuRequest
{
    /// <summary>
    /// SubTypes sent under RequestTitle.Other (4); the numbers 8, 12 to 19 and 21 have no name
    /// here.
    /// </summary>
    public const int CreateRoom = 1;
    public const int EnterRoom = 2;
    public const int LeaveRoom = 3;
    public const int Prepare = 4;
    public const int FastEnter = 5;
    public const int PiPei = 6;
    public const int PiPeiClose = 7;
    public const int Buy = 9;
    public const int DuoBao = 10;
    public const int SkinDuoBao = 11;
    public const int FindFriend = 20;
    public const int GetFriends = 22;
}

public static class RoomProtocol
{
    /// <summary>
    /// CREATE_ROOM equals RequestTitle.Other, and ROOM_MSG equals
    /// GaldeTro.Protocol.MessageCategory.ROOM.
    /// </summary>
    public const int CREATE_ROOM = 4;
    public const int ROOM_MSG = 5;
}

public static class RoomMessageType
{
    /// <summary>
    /// These refer to MenuRequest rather than repeating its numbers, so they stay equal to
    /// CreateRoom and EnterRoom if those change.
    /// </summary>
    public const int CREATE_ROOM = MenuRequest.CreateRoom;
    public const int ENTER_ROOM = MenuRequest.EnterRoom;
}

public static class RoomParam
{
    public const int CHAT = 1;
    public const int LEAVE = 2;
    public const int HERO = 3;
}

public static class GameRule
{
    public const int None = 0;
    public const int FirstHelp = 1;
}

/// <summary>Reply (a Type) and TIMEIO_BREAK_DOWN (a SubType under Type 8).</summary>
public static class MessageType
{
    public const int Reply = 4;
    public const int TIMEIO_BREAK_DOWN = 100;
}

public static class SubType
{
    public const int BanHero = 12;
}

/// <summary>Type 8: game actions.</summary>
public static class MSG
{
    public static class Type
    {
        /// <summary>
        /// Request is 8, the same number as GaldeTro.Protocol.MessageCategory.PLAY.
        /// </summary>
        public const int Request = 8;
    }

    public static class RequestType
    {
        /// <summary>
        /// SubTypes sent under MSG.Type.Request (8).
        /// </summary>
        public const int DistributeCard = 9;
        public const int SwapCard = 12;
    }
}

namespace GaldeTro.Protocol
{
    public static class MessageCategory
    {
        /// <summary>
        /// ROOM matches RoomProtocol.ROOM_MSG, and PLAY matches MSG.Type.Request.
        /// </summary>
        public const int ROOM = 5;
        public const int PLAY = 8;
    }

    public static class PlayerMessage
    {
        /// <summary>
        /// No name is given here to the values 4 to 10.
        /// </summary>
        public const int YES_USE = 1;
        public const int YES_USEOUT = 2;
        public const int YES_CHOOSE = 3;
        public const int YES_OPTION = 11;
    }

    public static class RoomMessage
    {
        public const int RECONNECT = 4;
    }
}
