namespace S16Tool {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.seltelor.hu")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.seltelor.hu", IsNullable=false)]

    public class nameplate {
        private string platformField;
        private string typeField;
        private string configField;
        private string orderCodeField;
        private string serialNumberField;
        private string platformVersionField;

        public nameplate() {
            this.platformField = "IED-EP+ S";
            this.typeField = "S16";
        }

        public string platform {
            get {
                return this.platformField;
            }
            set {
                this.platformField = value;
            }
        }

        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        public string config {
            get {
                return this.configField;
            }
            set {
                this.configField = value;
            }
        }

        public string orderCode {
            get {
                return this.orderCodeField;
            }
            set {
                this.orderCodeField = value;
            }
        }

        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }

        public string platformVersion {
            get {
                return this.platformVersionField;
            }
            set {
                this.platformVersionField = value;
            }
        }
    }
}
