namespace S16Tool {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]

    public class deviceStatus {
    
        private status statusField;
    
        private faultRelay faultRelayField;
    
        private uint uptimeField;
    
        private string timeField;
    
        private temperatures temperaturesField;
    
        private adctrl adctrlField;
    
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public status status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public faultRelay faultRelay {
            get {
                return this.faultRelayField;
            }
            set {
                this.faultRelayField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint uptime {
            get {
                return this.uptimeField;
            }
            set {
                this.uptimeField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public temperatures temperatures {
            get {
                return this.temperaturesField;
            }
            set {
                this.temperaturesField = value;
            }
        }
    
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public adctrl adctrl {
            get {
                return this.adctrlField;
            }
            set {
                this.adctrlField = value;
            }
        }
    }
}
