/*
 * Parses an XML condition into a tree of Expr nodes and evaluates that tree against an image
 * source. ParseExpression maps "or" and "and" to LogicalExpr, whose constructor calls
 * ParseExpression on both children, so nesting can go to any depth. It maps "equals" to
 * CompareExpression. During evaluation, LogicalExpr combines its children's results. Each
 * CompareExpression resolves a device interface through a three-GUID path and compares that
 * interface's value with fixed text.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ImageSource;

namespace PropertyDialogDesign
{
    internal class Expression : Expr
    {
        private Expr _expr;

        public Expression(XElement xmlExpression)
        {
            // Only the first child element is parsed. First throws if there is none.
            _expr = ParseExpression(xmlExpression.Elements().First());
        }
        public bool Eval(ImageSource.ImageSource ic)
        {
            return _expr.Eval(ic);
        }

        /// <summary>
        /// Dispatches on the local name only. "or" and "and" use the first two children, and with
        /// fewer the array index throws. An unknown name throws.
        /// </summary>
        public static Expr ParseExpression(XElement xmlExpression)
        {
            var args = xmlExpression.Elements().ToArray();

            if (xmlExpression.Name.LocalName == "or")
            {
                return new LogicalExpr(LogicalExpr.Op.Or, args[0], args[1]);
            }
            else if (xmlExpression.Name.LocalName == "and")
            {
                return new LogicalExpr(LogicalExpr.Op.And, args[0], args[1]);
            }
            else if (xmlExpression.Name.LocalName == "equals")
            {
                return new CompareExpression(CompareExpression.Op.Equals, xmlExpression);
            }
            else
            {
                throw new Exception(string.Format("Unknown expression type '{0}'", xmlExpression.Name.LocalName));
            }
        }
    }


    #region Expressions


    /// <summary>
    /// The resolved interface is cached per device serial number.
    /// </summary>
    class CompareExpression : Expr
    {
        public enum Op { Equals };

        private string _lastDevice;
        /// <summary>
        /// Null while unresolved. A failed lookup is retried on every Eval.
        /// </summary>
        private ImageSource.PropertyInterface _itf;
        private Op _op;
        private string _left;
        private string _right;
        public CompareExpression(Op op, XElement xmlExpression)
        {
            _op = op;
            // A missing "property" attribute throws here. The trimmed text is the expected value,
            // e.g. <equals property="A::B::C"> On </equals> expects "On".
            _left = xmlExpression.Attribute("property").Value;
            _right = xmlExpression.Value.Trim();
        }

        public bool Eval(ImageSource.ImageSource ic)
        {
            // Clearing _itf first means a failed lookup cannot leave another device's interface in
            // place.
            if (_itf == null || ic.SerialNumber != _lastDevice)
            {
                _lastDevice = ic.SerialNumber;
                _itf = null;

                var tmp = _left.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                // The path needs at least three non-empty parts, in the order
                // property::element::interface. Empty entries are dropped and parts past the third
                // are ignored. With fewer parts, _itf stays null and Eval returns false.
                if ((tmp != null) && (tmp.Length > 2))
                {
                    string strProperty = ICPropertyFactory.VCDIDGuid(tmp[0]);
                    string strElement = ICPropertyFactory.VCDIDGuid(tmp[1]);
                    string strInterface = ICPropertyFactory.VCDIDGuid(tmp[2]);

                    // Guid.Parse throws on a string that is not a GUID, so a bad path fails during
                    // Eval.
                    Guid propGuid = Guid.Parse(strProperty);
                    var prop = ic.Properties.FirstOrDefault(p => p.Guid.Equals(propGuid));
                    if (prop != null)
                    {
                        Guid elGuid = Guid.Parse(strElement);
                        var el = prop.Elements.FirstOrDefault(e => e.Guid.Equals(elGuid));
                        if (el != null)
                        {
                            Guid itfGuid = Guid.Parse(strInterface);
                            _itf = el.Interfaces.FirstOrDefault(i => i.Guid.Equals(itfGuid));
                        }
                    }
                }
            }

            if (_itf == null)
            {
                return false;
            }

            switch (_op)
            {
                case Op.Equals:
                    return VCDPropertyValue == _right;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a list value interface yields text. Every other case returns an empty string, which
        /// matches only an empty expected value.
        /// </summary>
        string VCDPropertyValue
        {
            get
            {
                if (_itf != null)
                {
                    if (_itf is ListValueInterface)
                    {
                        return ((ListValueInterface)_itf).Value;
                    }
                    else if (_itf is AbsoluetValueInterface)
                    {
                        var i = (AbsoluetValueInterface)_itf;
                        return String.Empty;
                    }
                    else if (_itf is SwitchInterface)
                    {
                        var i = (SwitchInterface)_itf;
                        return String.Empty;
                    }
                    else if (_itf is RangeInterface)
                    {
                        var i = (RangeInterface)_itf;
                        return String.Empty;
                    }
                    return String.Empty;
                }
                return String.Empty;
            }
        }

    }

    class LogicalExpr : Expr
    {
        public enum Op { And, Or }
        private Op _op;
        private Expr _left;
        private Expr _right;
        public LogicalExpr(Op op, XElement xmlExpressionLeft, XElement xmlExpressionRight)
        {
            _op = op;
            _left = Expression.ParseExpression(xmlExpressionLeft);
            _right = Expression.ParseExpression(xmlExpressionRight);
        }
        public bool Eval(ImageSource.ImageSource ic)
        {
            switch (_op)
            {
                case Op.And:
                    // Both operators short-circuit, so the right side is not evaluated, nor its
                    // cache refreshed, when the left side already decides the result.
                    return _left.Eval(ic) && _right.Eval(ic);
                case Op.Or:
                    return _left.Eval(ic) || _right.Eval(ic);
                default:
                    return false;
            }
        }
    }

    #endregion
}
