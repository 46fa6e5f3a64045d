namespace CinemaOnline.Properties {
    /// <summary>
    ///   منبع محصور برای جستجوی رشته‌های موضعی بخصوص و غیره.
    /// </summary>
    // این کلاس با کلاسی مانند StronglyTypedResourceBuilder که از طریق ابزاری مانند ResGen یا Visual Studio نسخه‌ی 2.0 
    // تولید شده، به طور خودکار ایجاد شده است.
    // برای اضافه کردن یا حذف یک عضو، فایل .ResX مرتبط را ویرایش کنید و سپس برای ساخت مجدد ابزار ResGen.exe /str
    // را اجرا کنید یا در Visual Studio پروژه از طریق پنل خواص ویرایشگر منبع استفاده کنید.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   برگرداندن نمونه ResourceManager کش داده شده‌ی مورد استفاده‌ی این کلاس.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CinemaOnline.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   بازگردناندن فرهنگ CurrentUICulture این سربرگ منبع محصور، با استفاده از این
        ///   ویژگی CurrentUICulture مربوط به رشته‌ی جاری.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
