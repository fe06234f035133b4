namespace S16Tool {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]

    public class DetectedCard {
    
        private string designNoField;
    
        private string titleField;

        private string titleMaskField;

        private string moduleStatusField;

        private string serialNumberField;

        public string designNo {
            get {
                return this.designNoField;
            }
            set {
                this.designNoField = value;
            }
        }
    
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }

        public string titleMask {
            get {
                return this.titleMaskField;
            }
            set {
                this.titleMaskField = value;
            }
        }
    
        public string moduleStatus {
            get {
                return this.moduleStatusField;
            }
            set {
                this.moduleStatusField = value;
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
    }
}
