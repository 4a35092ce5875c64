/*
 * Static factory overloads build System.Drawing.Font objects from a family name and size, with
 * optional style, unit and character set; each call returns a new Font the caller must dispose.
 */
using System;
using System.Drawing;

namespace pyNetHelper
{
    public class PyFont
    {

        public static Font create(System.String familyName, float size, FontStyle style)
        {return new Font(familyName,size,style);}

        /// <summary>
        /// Delegates to the three-argument overload with FontStyle.Regular.
        /// </summary>
        public static Font create(System.String familyName, float size)
        { return create(familyName, size, FontStyle.Regular);}

        public static Font create(System.String familyName, float size, FontStyle style, GraphicsUnit unit)
        {return new Font(familyName,size,style,unit);}

        /// <summary>
        /// The charSet byte passes unchanged to the Font constructor.
        /// </summary>
        public static Font create(System.String familyName, float size, FontStyle style, GraphicsUnit unit, System.Byte charSet)
        { return new Font(familyName, size, style, unit, charSet); }
    }
}
