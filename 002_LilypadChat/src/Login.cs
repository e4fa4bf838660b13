/*
 * Defines the login data that credentials and chat sign-ins share, with username raising a
 * property-change notification whenever it is set.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace LilypadChat
{

[DataContract]
public class Login : INotifyPropertyChanged
{
    private string _username;
    private bool _isAnonymous;

    [DataMember]
    public string username {
        get {
            return this._username;
        }
        set {
            this._username = value;
            // Only username notifies listeners; password and isAnonymous change silently.
            OnPropertyChanged("username");
        }
    }

    [DataMember]
    public string password {get;set;}

    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// CallerMemberName fills in the name when a property setter calls this without an argument.
    /// The null-conditional call does nothing when no handler is attached.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    [DataMember]
    public bool isAnonymous {
        get {
            return this._isAnonymous;
        }
        set {
            this._isAnonymous = value;
        }
    }

    public Login()
    { }

    /// <summary>
    /// Assigning through the username property raises PropertyChanged here, though no handler can
    /// be attached yet during construction.
    /// </summary>
    public Login(string username, string password, bool isAnonymous)
    {
        this.username = username;
        this.password = password;
        this.isAnonymous = isAnonymous;
    }
}

[DataContract]
public class ChatLogin : Login
{
    [DataMember]
    public string nickname {get; set;}

    public ChatLogin()
    {}

    /// <summary>
    /// Adds the nickname a user is shown under in chat, alongside the base login fields.
    /// </summary>
    public ChatLogin(string username, string password, string nickname, bool isAnonymous) : base(username, password, isAnonymous)
    {
        this.nickname = nickname;
    }
}

}
