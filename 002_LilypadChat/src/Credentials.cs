/*
 * Defines a room or server credential: a Login extended with a display character, an ordering
 * number and a list of named rights. Rights are looked up by exact name and the first match wins.
 * Room.validUser and validOp grant an action only when rightValid reports the named right as
 * present and enabled. Equality, hashing and comparison all use only the order number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LilypadChat
{

[DataContract]
public class Credential : Login, IEquatable<Credential>, IComparable<Credential>
{
    [DataMember]
    public string displayChar {get; set;}

    [DataMember]
    public int order {get; set;}

    [DataMember]
    public List<Right> rights {get; set;}

    /// <summary>
    /// Name the credential had before an edit. The Update case of setRoomManageCred finds the
    /// stored credential by this value, so a renamed credential still matches.
    /// </summary>
    [DataMember]
    public string prevName = "";

    public Credential()
    {
        this.rights = new List<Right>();
    }

    /// <summary>
    /// Copies login fields, rights and display character from an edited credential; order and
    /// prevName are left unchanged. Afterwards the rights list reference is shared, not copied.
    /// </summary>
    public void applyCred(Credential cred)
    {
        this.username = cred.username;
        this.password = cred.password;
        this.rights = cred.rights;
        this.isAnonymous = cred.isAnonymous;
        this.displayChar = cred.displayChar;
    }

    /// <summary>
    /// prevName is set to null here, while the parameterless constructor leaves it as an empty
    /// string.
    /// </summary>
    public Credential(string username, string password, bool isAnonymous, List<Right> rights, string displayChar, int order) : base(username, password, isAnonymous)
    {
        this.username = username;
        this.password = password;
        this.rights = rights;
        this.prevName = null;
        this.displayChar = displayChar;
        this.order = order;
    }

    //This finds the right with a certain name
    public Right findRight(string name)
    {
        var rightQ = from r in rights
        where r.name == name
        select r;

        // With duplicate names the first entry in the list wins; no match returns null.
        if (rightQ != null && rightQ.Count() >= 1)
        {
            return rightQ.ElementAt(0);
        }
        return null;
    }

    //This checks to see if a right with a certain name is valid or not
    public bool rightValid(string name)
    {
        var rightQ = from r in rights
        where r.name == name
        select r;

        // Missing and disabled rights both give false, and with duplicates only the first entry's
        // enabled flag counts. Example: rights Kick(false) then Kick(true) give false for "Kick".
        if (rightQ != null && rightQ.Count() >= 1 && rightQ.ElementAt(0).enabled)
        { 
            return true;
        }
        return false;
    }

    //This needs to be overriden
    //because list.Remove requires it
    public override bool Equals (object obj) {
        if (obj == null)
            return false;

        Credential credObj = obj as Credential;
        if (credObj == null)
            return false;
        else
            return Equals(credObj);
    }

    //IEquitable Implementations
    public bool Equals(Credential other)
    {
        if (other == null)
            return false;

        // Two credentials are equal whenever their order numbers match, whatever their usernames,
        // so Remove and Contains on collections treat same-order credentials as the same item.
        return (this.order.Equals(other.order));
    }

    //IComparable Implementation
    public int CompareTo(Credential other)
    {
        if (other == null)
            return 1;
        
        // Sorting puts lower order numbers first, and a null other sorts before this one.
        return this.order.CompareTo(other.order);
    }

    //This needs to be overriden because we need to IComparable
    public override int GetHashCode()
    {
        return this.order;
    }
}

/// <summary>
/// Named permission switch that rightValid checks by exact, case-sensitive name.
/// </summary>
[DataContract]
public class Right
{
    [DataMember]
    public string name{ get; set;}
    [DataMember]
    public bool enabled {get; set;}

    public Right()
    {}

    /// <summary>
    /// The single-argument form creates the right enabled, which the default right lists in
    /// RoomManager rely on.
    /// </summary>
    public Right(string _name) : this(_name, true)
    {}

    public Right(string _name, bool _enabled)
    {
        this.name = _name;
        this.enabled = _enabled;
    }
}
}
