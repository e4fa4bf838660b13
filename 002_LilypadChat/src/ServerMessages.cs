/*
 * Defines ban records and the room search reply. A Ban matches a joining user by exact address
 * string in Room.userIsBanned. RoomSearchResultsMessage wraps the list that
 * RoomManager.searchRooms builds, one RoomSearchResult per matching room with its name, topic and
 * user count.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LilypadChat
{
//Ban
[DataContract]
public class Ban
{
    public string _address;

    public string _reason;

    [DataMember]
    public string address {
        get {
            return _address;
        }
        set {
            _address = value;
        }
    }

    [DataMember]
    public string reason {
        get {
            return _reason;
        }
        set {
            _reason = value;
        }
    }

    public Ban()
    {}

    public Ban(string addy, string reason)
    {
        address = addy;
        this.reason = reason;
    }
}

//RoomSearchResultsMessage
[DataContract]
public class RoomSearchResultsMessage : Message
{
    [DataMember]
    public List<RoomSearchResult> rooms;

    /// <summary>
    /// The result flag inherited from Message is left false here; searchRooms sets it with an
    /// object initializer.
    /// </summary>
    public RoomSearchResultsMessage(List<RoomSearchResult> _rooms)
    {
        rooms = _rooms;
    }
}

//RoomSearchResult
[DataContract]
public class RoomSearchResult
{
    [DataMember]
    public string room_name;
    [DataMember]
    public string topic;
    [DataMember]
    public int user_count;

    public RoomSearchResult(string room_name, string topic, int user_count)
    {
        this.room_name = room_name;
        this.topic = topic;
        this.user_count = user_count;
    }

    /// <summary>
    /// The underscore properties read and write the same public fields, giving property access to
    /// values whose serialized names are the field names.
    /// </summary>
    public string _room_name
    {
        get
        {
            return room_name;
        }
        set
        {
            room_name = value;
        }
    }

    public string _topic
    {
        get
        {
            return topic;
        }
        set
        {
            topic = value;
        }
    }

    public int _user_count
    {
        get
        {
            return user_count;
        }
        set
        {
            user_count = value;
        }
    }
}
}
