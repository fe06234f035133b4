using System.Xml.Serialization;

namespace S16Tool
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum statusValue
    {

        /// <remarks/>
        OK,

        /// <remarks/>
        Warning,

        /// <remarks/>
        Error,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum faultRelayValue
    {

        /// <remarks/>
        Alarm,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("No Alarm")]
        NoAlarm,
    }
}
