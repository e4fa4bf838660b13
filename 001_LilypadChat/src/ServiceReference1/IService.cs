namespace LilypadChat.ServiceReference1
{
    using System;
    using System.Collections.Generic;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ServiceClient : System.ServiceModel.DuplexClientBase<IService>, IService {
        
        public ServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public ServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public ServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public LoginResult loginSrvr(string nickname, string uname, string passwd, bool isAnon) {
            return base.Channel.loginSrvr(nickname, uname, passwd, isAnon);
        }
        
        public System.Threading.Tasks.Task<LoginResult> loginSrvrAsync(string nickname, string uname, string passwd, bool isAnon) {
            return base.Channel.loginSrvrAsync(nickname, uname, passwd, isAnon);
        }
        
        public void sendChatMsg(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName) {
            base.Channel.sendChatMsg(rname, uname, text, fontFamily, fontSize, fontColorName, backgrndColorName);
        }
        
        public System.Threading.Tasks.Task sendChatMsgAsync(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName) {
            return base.Channel.sendChatMsgAsync(rname, uname, text, fontFamily, fontSize, fontColorName, backgrndColorName);
        }
        
        public void sendDirectMsg(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName) {
            base.Channel.sendDirectMsg(rname, uname, text, fontFamily, fontSize, fontColorName, backgrndColorName);
        }
        
        public System.Threading.Tasks.Task sendDirectMsgAsync(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName) {
            return base.Channel.sendDirectMsgAsync(rname, uname, text, fontFamily, fontSize, fontColorName, backgrndColorName);
        }
        
        public void joinRoom(bool isCreate, string rname, string uname, string passwd, bool isAnon) {
            base.Channel.joinRoom(isCreate, rname, uname, passwd, isAnon);
        }
        
        public System.Threading.Tasks.Task joinRoomAsync(bool isCreate, string rname, string uname, string passwd, bool isAnon) {
            return base.Channel.joinRoomAsync(isCreate, rname, uname, passwd, isAnon);
        }
        
        public ManageRoomMessage getManageRoom(string _rname) {
            return base.Channel.getManageRoom(_rname);
        }
        
        public System.Threading.Tasks.Task<ManageRoomMessage> getManageRoomAsync(string _rname) {
            return base.Channel.getManageRoomAsync(_rname);
        }
        
        public void setManageRoomCred(UpdateOp op, string _rname, Credential cred) {
            base.Channel.setManageRoomCred(op, _rname, cred);
        }
        
        public System.Threading.Tasks.Task setManageRoomCredAsync(UpdateOp op, string _rname, Credential cred) {
            return base.Channel.setManageRoomCredAsync(op, _rname, cred);
        }
        
        public void setRoomOrder(string rname, System.Collections.Generic.KeyValuePair<string, int>[] order) {
            base.Channel.setRoomOrder(rname, order);
        }
        
        public System.Threading.Tasks.Task setRoomOrderAsync(string rname, System.Collections.Generic.KeyValuePair<string, int>[] order) {
            return base.Channel.setRoomOrderAsync(rname, order);
        }
        
        public RoomOrder getRoomOrder(string rname) {
            return base.Channel.getRoomOrder(rname);
        }
        
        public System.Threading.Tasks.Task<RoomOrder> getRoomOrderAsync(string rname) {
            return base.Channel.getRoomOrderAsync(rname);
        }
        
        public void setManageRoomBans(string _rname, Ban[] bans) {
            base.Channel.setManageRoomBans(_rname, bans);
        }
        
        public System.Threading.Tasks.Task setManageRoomBansAsync(string _rname, Ban[] bans) {
            return base.Channel.setManageRoomBansAsync(_rname, bans);
        }
        
        public void kickBanRoomUser(string _rname, string _uname, bool isBan) {
            base.Channel.kickBanRoomUser(_rname, _uname, isBan);
        }
        
        public System.Threading.Tasks.Task kickBanRoomUserAsync(string _rname, string _uname, bool isBan) {
            return base.Channel.kickBanRoomUserAsync(_rname, _uname, isBan);
        }
        
        public void leaveRoom(string _rname) {
            base.Channel.leaveRoom(_rname);
        }
        
        public System.Threading.Tasks.Task leaveRoomAsync(string _rname) {
            return base.Channel.leaveRoomAsync(_rname);
        }
        
        public RoomSearchResultsMessage searchRooms(string search, int min, int max, bool topic) {
            return base.Channel.searchRooms(search, min, max, topic);
        }
        
        public System.Threading.Tasks.Task<RoomSearchResultsMessage> searchRoomsAsync(string search, int min, int max, bool topic) {
            return base.Channel.searchRoomsAsync(search, min, max, topic);
        }
        
        public void noOp(string test) {
            base.Channel.noOp(test);
        }
        
        public System.Threading.Tasks.Task noOpAsync(string test) {
            return base.Channel.noOpAsync(test);
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IService", CallbackContract=typeof(IServiceCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/loginSrvr", ReplyAction="http://tempuri.org/IService/loginSrvrResponse")]
        LoginResult loginSrvr(string nickname, string uname, string passwd, bool isAnon);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/loginSrvr", ReplyAction="http://tempuri.org/IService/loginSrvrResponse")]
        System.Threading.Tasks.Task<LoginResult> loginSrvrAsync(string nickname, string uname, string passwd, bool isAnon);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/sendChatMsg")]
        void sendChatMsg(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/sendChatMsg")]
        System.Threading.Tasks.Task sendChatMsgAsync(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/sendDirectMsg")]
        void sendDirectMsg(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/sendDirectMsg")]
        System.Threading.Tasks.Task sendDirectMsgAsync(string rname, string uname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/joinRoom")]
        void joinRoom(bool isCreate, string rname, string uname, string passwd, bool isAnon);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/joinRoom")]
        System.Threading.Tasks.Task joinRoomAsync(bool isCreate, string rname, string uname, string passwd, bool isAnon);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/getManageRoom", ReplyAction="http://tempuri.org/IService/getManageRoomResponse")]
        ManageRoomMessage getManageRoom(string _rname);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/getManageRoom", ReplyAction="http://tempuri.org/IService/getManageRoomResponse")]
        System.Threading.Tasks.Task<ManageRoomMessage> getManageRoomAsync(string _rname);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setManageRoomCred")]
        void setManageRoomCred(UpdateOp op, string _rname, Credential cred);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setManageRoomCred")]
        System.Threading.Tasks.Task setManageRoomCredAsync(UpdateOp op, string _rname, Credential cred);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setRoomOrder")]
        void setRoomOrder(string rname, System.Collections.Generic.KeyValuePair<string, int>[] order);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setRoomOrder")]
        System.Threading.Tasks.Task setRoomOrderAsync(string rname, System.Collections.Generic.KeyValuePair<string, int>[] order);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/getRoomOrder", ReplyAction="http://tempuri.org/IService/getRoomOrderResponse")]
        RoomOrder getRoomOrder(string rname);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/getRoomOrder", ReplyAction="http://tempuri.org/IService/getRoomOrderResponse")]
        System.Threading.Tasks.Task<RoomOrder> getRoomOrderAsync(string rname);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setManageRoomBans")]
        void setManageRoomBans(string _rname, Ban[] bans);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setManageRoomBans")]
        System.Threading.Tasks.Task setManageRoomBansAsync(string _rname, Ban[] bans);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/kickBanRoomUser")]
        void kickBanRoomUser(string _rname, string _uname, bool isBan);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/kickBanRoomUser")]
        System.Threading.Tasks.Task kickBanRoomUserAsync(string _rname, string _uname, bool isBan);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/leaveRoom")]
        void leaveRoom(string _rname);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/leaveRoom")]
        System.Threading.Tasks.Task leaveRoomAsync(string _rname);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/searchRooms", ReplyAction="http://tempuri.org/IService/searchRoomsResponse")]
        RoomSearchResultsMessage searchRooms(string search, int min, int max, bool topic);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/searchRooms", ReplyAction="http://tempuri.org/IService/searchRoomsResponse")]
        System.Threading.Tasks.Task<RoomSearchResultsMessage> searchRoomsAsync(string search, int min, int max, bool topic);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/noOp")]
        void noOp(string test);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/noOp")]
        System.Threading.Tasks.Task noOpAsync(string test);
    }
}
