using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
  /// <summary>
  /// A syntax tree node.
  /// </summary>
  public class ASNode
  {
    /// <summary>
    /// Children is never null after construction, though its setter can still replace it with null.
    /// </summary>
    internal ASNode() { Children = new Collection<ASNode>(); }
    /// <summary>
    /// Kind of operation.
    /// </summary>
    public OpKind OpKind { get; set; }

    /// <summary>
    /// Zero or more child operation nodes.
    /// </summary>
    public Collection<ASNode> Children { get; set; }

    /// <summary>
    /// Location in the source code, used for error reporting.
    /// </summary>
    internal int Location { get; set; }

    /// <summary>
    /// End location in the source code, used for error reporting.
    /// </summary>
    internal int EndLocation { get; set; }

    /// <summary>
    /// Syntax tree node's evaluation value.
    /// </summary>
    internal object Value { get; set; }

    /// <summary>
    /// Leaf childen are used as values, if they have them.
    /// </summary>
    public virtual object RValue
    {
      // An ExpressionValue is evaluated again on every read, and a GenericVariable yields its
      // current value, so the result can change between reads.
      get
      {
        if (Value is ExpressionValue)
        {
          return (Value as ExpressionValue).Evaluate();
        }

        if (Value is GenericVariable)
        {
          return (Value as GenericVariable).Value;
        }

        return Value;
      }
    }

    /// <summary>
    /// Convenience indexer for simpler syntax tree construction.
    /// </summary>
    /// <param name="ix">The index of the node to get or set.</param>
    /// <returns>The syntax to the node at the specified index;
    /// or null, if the index does not yet identify a child.</returns>
    public ASNode this[int ix]
    {
      get
      {
        return (Children == null || ix < 0 || ix >= Children.Count) ?
          null :
          Children[ix];
      }
      set
      {
        if (ix < 0)
          return;
        if (Children == null)
          Children = new Collection<ASNode>();
        // Pads with null entries so an index past the end can be assigned; setting [3] on an empty
        // node leaves entries 0 to 2 null. Negative indexes are ignored without error.
        while (ix > (Children.Count - 1))
          Children.Add(null);
        Children[ix] = value;
      }
    }

    /// <summary>
    /// Dump the tree to a located debugging output.
    /// </summary>
    /// <param name="indent">Indent a line to improve readability of output.</param>
    internal virtual void Dump(string indent)
    {
      // Assumes no child is null, but the indexer setter can leave null gaps in Children.
      for (var ix = 0; ix < Children.Count; ix++)
      {
        Children[ix].Dump(indent + "  ");
      }
    }

    /// <summary>
    /// The category an operation is in.
    /// </summary>
    internal OpCategory OpCategory
    {
      get
      {
        var iop = (int)OpKind;
        // OpKind values are grouped by hundreds, so a kind numbered 205 falls in category 2.
        return ((OpCategory)(iop / 100));
      }
    }

    /// <summary>
    /// Standard override for debugging.
    /// </summary>
    /// <returns>Debugging output, actually some internal signature.</returns>
    public override string ToString()
    {
      return Signature() + (Value == null ? "" : " Value=" + Value.ToString());
    }

    /// <summary>
    /// Override to produce a debugging line.
    /// </summary>
    /// <returns>An output line that is easy to read.</returns>
    internal virtual string Signature()
    {
      return OpCategory + ":" + OpKind;
    }
  }

  /// <summary>
  /// A syntax stack used during compilation.
  /// </summary>
  /// <remarks>
  /// The syntax stack is used to construct and work on
  /// the syntax tree.
  /// 
  /// This stack is just a subclass of Collection that keeps
  /// a separate variable for the current size for implementing
  /// push and pop functionality. Push will add to the semi
  /// permanent stack, while pop simply shortens the effective
  /// stack.
  /// 
  /// </remarks>
  internal class SyntaxStack : Collection<ASNode>
  {
    internal int Length { get; private set; }

    /// <summary>
    /// Push a syntax node onto the syntax stack.
    /// </summary>
    /// <param name="node">The node to push.</param>
    internal void Push(ASNode node)
    {
      // Slots above Length are left over from earlier pops, so they are reused before the
      // collection grows.
      if (Count > Length)
      {
        this[Length] = node;
      }
      else
      {
        Add(node);
      }
      Length++;
    }

    /// <summary>
    /// Pop a number of syntax nodes off the syntax stack.
    /// </summary>
    /// <param name="n">Number of nodes to pop.</param>
    /// <returns>The collection of nodes in the order pushed on.</returns>
    internal Collection<ASNode> Pop(int n)
    {
      if (Length < n)
        throw new System.Exception("Implementation: Parser stack empty.");
      // Popped nodes stay in the collection until a later push overwrites them.
      Length -= n;           // Simply truncate the array
      Collection<ASNode> an = new Collection<ASNode>();
      for (int ix = 0; ix < n; ix++)
      {
        // The nodes are returned from bottom to top, the order in which they were pushed.
        an.Add(this[Length + ix]);
      }
      return an;
    }

    internal ASNode Pop()
    {
      if (Length <= 0) throw new System.Exception("Implementation: Parser stack empty.");
      Length -= 1;
      return this[Length];
    }

    internal ASNode Top
    {
      get
      {
        // Throws when the stack is empty, since Length - 1 is then -1.
        return this[Length - 1];
      }
    }

    internal bool Dump(string title)
    {
      for (var ix = 0; ix < Length; ix++)
      {
        this[ix].Dump("");
      }
      return true;
    }
  }

  /// <summary>
  /// A leaf syntax tree node that contains only a name.
  /// </summary>
  public class ASNodeLeaf : ASNode
  {
    internal Token Token { get; private set; }

    internal ASNodeLeaf(Token token) : base()
    {
      Token = token;
      Location = token.Loc;
    }

    internal override void Dump(string indent)
    {
    }

    internal override string Signature()
    {
      return base.Signature() + "(" + Token.Val + ")";
    }
  }

  /// <summary>
  /// A syntax tree node that contains a number constant value.
  /// </summary>
  internal class ASNodeNumber : ASNodeLeaf
  {
    internal ASNodeNumber(Token token) : base(token)
    {
      OpKind = OpKind.Number;
      // Parsed with the invariant culture, so a decimal point is always '.', whatever the user's
      // locale.
      Value = double.Parse(token.Val, CultureInfo.InvariantCulture);
      var x = token.Val.Length - 1;
      // EndLocation is inclusive here, the last character's index; ASNodeLiteral and ASNodeColor
      // use the exclusive end instead.
      EndLocation = Location + x;
    }
  }

  /// <summary>
  /// A syntax tree node that contains a literal string value.
  /// </summary>
  internal class ASNodeLiteral : ASNodeLeaf
  {
    internal ASNodeLiteral(Token token) : base(token)
    {
      OpKind = OpKind.Literal;
      Value = token.Val;
      var x = token.Val.Length;
      EndLocation = Location + x;
    }
  }

  /// <summary>
  /// A syntax tree node that contains a name.
  /// </summary>
  public class ASNodeName : ASNodeLeaf
  {
    internal ASNodeName(Token token) : base(token)
    {
      OpKind = OpKind.Name;
      Name = token.Val;
      var x = token.Val.Length - 1;
      EndLocation = Location + x;
    }

    /// <summary>
    /// The name as a string.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Standard override.
    /// </summary>
    /// <returns>Debugging infomartion.</returns>
    public override string ToString()
    {
      return base.ToString() + " = " + Name;
    }
  }

  /// <summary>
  /// A syntax tree node that contains a color constant value.
  /// </summary>
  internal class ASNodeColor : ASNodeLeaf
  {
    internal ASNodeColor(Token token) : base(token)
    {
      OpKind = OpKind.Color;
      var x = token.Val.Length;
      EndLocation = Location + x;
      Value = Colors.Transparent;
      var c = Token.Val;
      // Short forms are expanded to eight ARGB hex digits: "F00" becomes "FFFF0000", "8F00"
      // becomes "88FF0000", and six digits get the opaque prefix "FF".
      if (c.Length == 6)
      {
        c = "FF" + c;
      }
      else if (c.Length == 4)
      {
        c = "" + c[0] + c[0] + c[1] + c[1] + c[2] + c[2] + c[3] + c[3];
      }
      else if (c.Length == 3)
      {
        c = "FF" + c[0] + c[0] + c[1] + c[1] + c[2] + c[2];
      }
      try
      {
        // After expansion only 8 digits reach this test, because 6-digit input has already been
        // padded to 8.
        if (c.Length == 8)
        {
          var a = System.Byte.Parse(c.Substring(0, 2),
                  System.Globalization.NumberStyles.HexNumber);
          var r = System.Byte.Parse(c.Substring(2, 2),
                  System.Globalization.NumberStyles.HexNumber);
          var g = System.Byte.Parse(c.Substring(4, 2),
                  System.Globalization.NumberStyles.HexNumber);
          var b = System.Byte.Parse(c.Substring(6, 2),
                  System.Globalization.NumberStyles.HexNumber);
          Value = Color.FromArgb(a, r, g, b);
          return;
        }
        else if (c.Length == 6)
        {
          var a = (byte)255;
          var r = System.Byte.Parse(c.Substring(0, 2),
                  System.Globalization.NumberStyles.HexNumber);
          var g = System.Byte.Parse(c.Substring(2, 2),
                  System.Globalization.NumberStyles.HexNumber);
          var b = System.Byte.Parse(c.Substring(4, 2),
                  System.Globalization.NumberStyles.HexNumber);
          Value = Color.FromArgb(a, r, g, b);
          return;
        }
      }
      catch
      {
      }
      // scan through Colors to see if there is such a color
      var myType = typeof(Colors);
      myType.GetMembers();
      // Looks up a static property of Colors with the same name and case; when none matches, the
      // value stays Transparent.
      var info = myType.GetProperty(Token.Val, BindingFlags.Static | BindingFlags.Public);
      if (info != null)
      {
        Value = (Color)info.GetValue(null, null);
      }
    }
  }
}
