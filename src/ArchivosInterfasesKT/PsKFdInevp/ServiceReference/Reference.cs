namespace KFdInevpBD.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKFdInevpWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IDataService {
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKFdInevpWCF/AS_ApplyUpdatesResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_GetRecords", ReplyAction="http://kactus/IKFdInevpWCF/AS_GetRecordsResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_DataRequest", ReplyAction="http://kactus/IKFdInevpWCF/AS_DataRequestResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKFdInevpWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_GetParams", ReplyAction="http://kactus/IKFdInevpWCF/AS_GetParamsResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_RowRequest", ReplyAction="http://kactus/IKFdInevpWCF/AS_RowRequestResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AS_Execute", ReplyAction="http://kactus/IKFdInevpWCF/AS_ExecuteResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/ProgramLogin", ReplyAction="http://kactus/IKFdInevpWCF/ProgramLoginResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/Generic", ReplyAction="http://kactus/IKFdInevpWCF/GenericResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKFdInevpWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/ActualizarSalidas", ReplyAction="http://kactus/IKFdInevpWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKFdInevpWCF/BuscarPathProgramaArregloResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/GenerarRMT", ReplyAction="http://kactus/IKFdInevpWCF/GenerarRMTResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/AsignaEmpresa", ReplyAction="http://kactus/IKFdInevpWCF/AsignaEmpresaResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdInevpWCF/EjecutarSQL", ReplyAction="http://kactus/IKFdInevpWCF/EjecutarSQLResponse"), 
         System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
