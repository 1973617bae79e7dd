namespace SmartValidatorServer.Properties {
    using System;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SmartValidatorServer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap success {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("success", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap failure {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("failure", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap pictograma_esq {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pictograma_esq", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap pictograma_dir {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pictograma_dir", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap pictograma_cruz {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pictograma_cruz", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap sem_proibido_esq_100 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("sem_proibido_esq_100", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap sem_permitido_esq_100 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("sem_permitido_esq_100", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap sem_proibido_dir_100 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("sem_proibido_dir_100", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap sem_permitido_dir_100 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("sem_permitido_dir_100", resourceCulture)));
            }
        }
    }
}
