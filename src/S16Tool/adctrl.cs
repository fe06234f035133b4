namespace S16Tool {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]

    public class adctrl {
    
        private ushort lowField;
    
        private ushort highField;
    
        private ushort valueField;
    
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public ushort low {
            get {
                return this.lowField;
            }
            set {
                this.lowField = value;
            }
        }
    
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public ushort high {
            get {
                return this.highField;
            }
            set {
                this.highField = value;
            }
        }
    
        [System.Xml.Serialization.XmlTextAttribute()]
        public ushort Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
