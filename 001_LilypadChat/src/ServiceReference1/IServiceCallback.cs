namespace LilypadChat.ServiceReference1
{
    using System;
    using System.Collections.Generic;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/addRoomCtrl")]
        void addRoomCtrl(string rname, string title, bool isManageable, bool isKickable, bool isBannable);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/postChatMsg")]
        void postChatMsg(string rname, string nickname, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/postDirectMsg")]
        void postDirectMsg(string local_nick, string remote_nick, string text, string fontFamily, double fontSize, string fontColorName, string backgrndColorName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/postChatUserMsg")]
        void postChatUserMsg(string rname, string _nickname, string text, bool isNew, string displChar, int order);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/setRoomCredOrder")]
        void setRoomCredOrder(string rname, System.Collections.Generic.KeyValuePair<string, int>[] order);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/removeRoomUser")]
        void removeRoomUser(string rname, string uname);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/disconnectServer")]
        void disconnectServer();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/kickUserNotify")]
        void kickUserNotify(string _rname, string _uname);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/banUserNotify")]
        void banUserNotify(string _rname, string _uname);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IService/updateRoomCred")]
        void updateRoomCred(string _rname, Credential cred);
    }
}
