// Stand-in for the Script# compiler (ssc), which no registry serves: it compiles src/ together with
// lib/ (the stand-in of Script#'s reference assemblies) on Roslyn, fails on any C# error with its
// file and line, and writes one browser script that follows Script#'s conventions (see README.md)
// and uses ss.js, Script#'s runtime, for its helpers. Only the C# forms that src/ uses are handled.
// Usage: ssc <src dir> <lib dir> <out.js>
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Operations;

var src = Directory.GetFiles(args[0], "*.cs", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
var lib = Directory.GetFiles(args[1], "*.cs");
var trees = src.Concat(lib).Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), path: f)).ToList();
var comp = CSharpCompilation.Create("zendenex", trees, null, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
var errors = comp.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
foreach (var d in errors) Console.Error.WriteLine(d.ToString());
if (errors.Count > 0) return 1;
var js = new Emitter(comp).Emit(trees.Take(src.Count));
Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[2]))!);
File.WriteAllText(args[2], js);
Console.WriteLine($"ssc: wrote {args[2]}");
return 0;

class Emitter {
  readonly CSharpCompilation comp;
  SemanticModel model = null!;
  readonly StringBuilder init = new();
  readonly List<bool> fnThis = new(); // per function being emitted: whether it used the class's this
  int tmp;
  static readonly HashSet<string> Reserved = new() { "function", "var", "let", "delete", "typeof", "arguments", "eval", "with", "export", "debugger", "yield", "await", "in" };
  static readonly JsonSerializerOptions JsonOpt = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

  public Emitter(CSharpCompilation c) { comp = c; }

  public string Emit(IEnumerable<SyntaxTree> trees) {
    var sb = new StringBuilder("// Built by stubs/ssc from src/. Needs jQuery and ss.js.\n(function () {\n");
    var namespaces = new SortedSet<string>(StringComparer.Ordinal);
    var body = new StringBuilder();
    foreach (var tree in trees) {
      model = comp.GetSemanticModel(tree);
      foreach (var td in tree.GetRoot().DescendantNodes().OfType<BaseTypeDeclarationSyntax>()) {
        var t = model.GetDeclaredSymbol(td)!;
        if (Has(t, "Imported") || t.TypeKind == TypeKind.Interface) continue;
        var name = TypeRef(t);
        for (var i = name.IndexOf('.'); i > 0; i = name.IndexOf('.', i + 1)) namespaces.Add(name[..i]);
        if (td is EnumDeclarationSyntax ed) {
          body.Append($"{name} = {{ {string.Join(", ", ed.Members.Select(m => $"{m.Identifier.Text}: {Lit(model.GetDeclaredSymbol(m)!.ConstantValue)}"))} }};\n");
          continue;
        }
        EmitClass((TypeDeclarationSyntax)td, name, body);
      }
    }
    foreach (var ns in namespaces) sb.Append($"window.{ns} = window.{ns} || {{}};\n");
    sb.Append(body).Append("// static initializers, once every type is defined\n").Append(init).Append("})();\n");
    return sb.ToString();
  }

  void EmitClass(TypeDeclarationSyntax td, string name, StringBuilder sb) {
    var ctor = td.Members.OfType<ConstructorDeclarationSyntax>().FirstOrDefault(c => !c.Modifiers.Any(SyntaxKind.StaticKeyword));
    var fields = td.Members.OfType<FieldDeclarationSyntax>().SelectMany(f => f.Declaration.Variables.Select(v => (f, v))).ToList();
    var ctorBody = new StringBuilder();
    foreach (var (f, v) in fields.Where(x => !IsStatic(x.f.Modifiers)))
      ctorBody.Append($"this.{Name(model.GetDeclaredSymbol(v)!)} = {FieldValue(v)};\n");
    var ps = "";
    if (ctor != null) {
      ps = Params(ctor.ParameterList);
      fnThis.Add(false);
      ctorBody.Append(Block(ctor.Body!));
      fnThis.RemoveAt(fnThis.Count - 1);
    }
    sb.Append($"{name} = function ({ps}) {{\n{ctorBody}}};\n{name}.$name = \"{name}\";\n");
    foreach (var (f, v) in fields.Where(x => IsStatic(x.f.Modifiers))) {
      var s = model.GetDeclaredSymbol(v)!;
      sb.Append($"{name}.{Name(s)} = {(s is IFieldSymbol { IsConst: true } ? FieldValue(v) : Default(((IFieldSymbol)s).Type))};\n");
      if (v.Initializer != null && !((IFieldSymbol)s).IsConst) init.Append($"{name}.{Name(s)} = {FieldValue(v)};\n");
    }
    foreach (var m in td.Members) {
      var sym = model.GetDeclaredSymbol(m);
      if (sym == null || sym.IsExtern || sym.IsAbstract || Has(sym, "AlternateSignature")) continue;
      var owner = sym.IsStatic ? name : name + ".prototype";
      if (m is MethodDeclarationSyntax md)
        sb.Append($"{owner}.{Name(sym)} = {Function(md.ParameterList, (SyntaxNode?)md.Body ?? md.ExpressionBody!.Expression, false)};\n");
      else if (m is PropertyDeclarationSyntax pd) {
        var acc = new List<string>();
        if (pd.ExpressionBody != null) acc.Add($"get: {Function(null, pd.ExpressionBody.Expression, false)}");
        foreach (var a in pd.AccessorList?.Accessors ?? default)
          acc.Add(a.Keyword.Text + ": " + Function(a.Keyword.Text == "set" ? SyntaxFactory.ParseParameterList("(object value)") : null, (SyntaxNode?)a.Body ?? a.ExpressionBody!.Expression, false));
        // A property becomes a JavaScript accessor through Object.defineProperty, and Member reads
        // and writes it as a plain field; Script# itself compiles a property to get_ and set_
        // methods that callers invoke.
        sb.Append($"Object.defineProperty({owner}, \"{Name(sym)}\", {{ {string.Join(", ", acc)}, configurable: true }});\n");
      }
      else if (m is ConstructorDeclarationSyntax cd && sym.IsStatic) {
        fnThis.Add(false);
        init.Append("(function () {\n" + Block(cd.Body!) + "})();\n");
        fnThis.RemoveAt(fnThis.Count - 1);
      }
    }
  }

  string FieldValue(VariableDeclaratorSyntax v) {
    var s = (IFieldSymbol)model.GetDeclaredSymbol(v)!;
    if (s.IsConst) return Lit(s.ConstantValue);
    return v.Initializer == null ? Default(s.Type) : Expr(v.Initializer.Value);
  }

  static string Default(ITypeSymbol t) => t.SpecialType == SpecialType.System_Boolean ? "false"
    : t.TypeKind == TypeKind.Enum || t.SpecialType is SpecialType.System_Int32 or SpecialType.System_Double ? "0" : "null";
  static bool IsStatic(SyntaxTokenList mods) => mods.Any(SyntaxKind.StaticKeyword) || mods.Any(SyntaxKind.ConstKeyword);

  static bool Has(ISymbol s, string attr) => Attr(s, attr) != null;
  static AttributeData? Attr(ISymbol s, string attr) => s.GetAttributes().FirstOrDefault(a => a.AttributeClass?.Name == attr + "Attribute");
  static string? AttrArg(ISymbol s, string attr) => Attr(s, attr)?.ConstructorArguments[0].Value as string;

  static string Name(ISymbol s) {
    if (s is IMethodSymbol { MethodKind: MethodKind.PropertyGet or MethodKind.PropertySet } acc) s = acc.AssociatedSymbol!;
    var n = AttrArg(s, "ScriptName");
    if (n != null) return n;
    n = s.Name;
    if (Has(s, "PreserveCase") || Has(s, "PreserveName")) return n;
    return char.ToLowerInvariant(n[0]) + n[1..];
  }

  static string TypeRef(ITypeSymbol t) {
    var n = AttrArg(t, "ScriptName") ?? t.Name;
    if (Has(t, "Imported") || Has(t, "IgnoreNamespace") || t.ContainingNamespace.IsGlobalNamespace) return n;
    return t.ContainingNamespace.ToDisplayString() + "." + n;
  }

  static string Lit(object? v) => v switch {
    null => "null",
    bool b => b ? "true" : "false",
    string or char => JsonSerializer.Serialize(v.ToString(), JsonOpt),
    double d => d.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
    IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
    _ => v.ToString()!
  };

  static string Id(string n) => Reserved.Contains(n) ? n + "$" : n;
  string Params(ParameterListSyntax? p) => p == null ? "" : string.Join(", ", p.Parameters.Select(x => Id(x.Identifier.Text)));

  // A JavaScript function; a lambda that uses its class's this is bound to it.
  string Function(ParameterListSyntax? ps, SyntaxNode body, bool lambda, bool returnsValue = true) {
    fnThis.Add(false);
    var b = body is BlockSyntax bl ? Block(bl) : (returnsValue ? "return " : "") + Expr((ExpressionSyntax)body) + ";\n";
    var usedThis = fnThis[^1];
    fnThis.RemoveAt(fnThis.Count - 1);
    var fn = $"function ({Params(ps)}) {{\n{b}}}";
    if (lambda && usedThis) { UseThis(); return fn + ".bind(this)"; }
    return fn;
  }

  void UseThis() { if (fnThis.Count > 0) fnThis[^1] = true; }

  string Block(BlockSyntax b) => string.Concat(b.Statements.Select(Stmt));

  string Stmt(StatementSyntax s) {
    switch (s) {
      case BlockSyntax b: return "{\n" + Block(b) + "}\n";
      case LocalDeclarationStatementSyntax l:
        // Locals are declared with let, so each is scoped to its block and a lambda made in a loop
        // captures that turn's value; Script# emits var here.
        return "let " + string.Join(", ", l.Declaration.Variables.Select(v => Id(v.Identifier.Text) + (v.Initializer != null ? " = " + Expr(v.Initializer.Value) : ""))) + ";\n";
      case ExpressionStatementSyntax e: {
        var x = Expr(e.Expression);
        return (x.StartsWith("{") || x.StartsWith("function") ? "(" + x + ")" : x) + ";\n";
      }
      case IfStatementSyntax i:
        return $"if ({Expr(i.Condition)}) {Inner(i.Statement)}" + (i.Else != null ? "else " + Inner(i.Else.Statement) : "");
      case ReturnStatementSyntax r: return r.Expression == null ? "return;\n" : $"return {Expr(r.Expression)};\n";
      case ThrowStatementSyntax t: return $"throw {Expr(t.Expression!)};\n";
      case WhileStatementSyntax w: return $"while ({Expr(w.Condition)}) {Inner(w.Statement)}";
      case ForEachStatementSyntax fe: {
        var n = ++tmp;
        var v = Id(fe.Identifier.Text);
        var t = model.GetTypeInfo(fe.Type).Type!;
        if (t.Name == "KeyValuePair")
          return $"const $d{n} = {Expr(fe.Expression)};\nfor (let $k{n} in $d{n}) {{\nlet {v} = {{ key: $k{n}, value: $d{n}[$k{n}] }};\n{Inner(fe.Statement)}}}\n";
        return $"for (let $a{n} = {Expr(fe.Expression)}, $i{n} = 0; $i{n} < $a{n}.length; $i{n}++) {{\nlet {v} = $a{n}[$i{n}];\n{Inner(fe.Statement)}}}\n";
      }
      case TryStatementSyntax t:
        return "try {\n" + Block(t.Block) + "}\n" + string.Concat(t.Catches.Select(c => $"catch ({(c.Declaration?.Identifier.Text is { Length: > 0 } id ? Id(id) : "$e")}) {{\n{Block(c.Block)}}}\n"));
      case ContinueStatementSyntax: return "continue;\n";
    }
    // Any other statement, such as for, do, switch or break, stops the build with an error, while
    // Script# compiles these forms.
    throw Unsupported(s);
  }

  string Inner(StatementSyntax s) => s is BlockSyntax ? Stmt(s) : "{\n" + Stmt(s) + "}\n";

  Exception Unsupported(SyntaxNode n) {
    var l = n.GetLocation().GetLineSpan();
    return new NotSupportedException($"{l.Path}({l.StartLinePosition.Line + 1}): ssc does not handle {n.Kind()}: {n}");
  }

  // An operand: wrapped where JavaScript's precedence could differ.
  string Sub(ExpressionSyntax e) {
    var x = Expr(e);
    while (e is CastExpressionSyntax c) e = c.Expression;
    return e is BinaryExpressionSyntax or ConditionalExpressionSyntax or AssignmentExpressionSyntax or LambdaExpressionSyntax or AnonymousMethodExpressionSyntax or PrefixUnaryExpressionSyntax
      || x.StartsWith("new ") ? "(" + x + ")" : x;
  }

  string Expr(ExpressionSyntax e) {
    if (e is not LiteralExpressionSyntax and not AssignmentExpressionSyntax && !(e is IdentifierNameSyntax && model.GetSymbolInfo(e).Symbol is ILocalSymbol or IParameterSymbol)) {
      var c = model.GetConstantValue(e);
      if (c.HasValue) return Lit(c.Value);
    }
    switch (e) {
      case LiteralExpressionSyntax l: return Lit(l.Token.Value);
      case ParenthesizedExpressionSyntax p: return "(" + Expr(p.Expression) + ")";
      case CastExpressionSyntax c: return Expr(c.Expression);
      case BinaryExpressionSyntax b: {
        if (b.IsKind(SyntaxKind.AsExpression)) return Expr(b.Left);
        if (b.IsKind(SyntaxKind.IsExpression)) return $"{Sub(b.Left)} instanceof {Expr(b.Right)}";
        var op = b.OperatorToken.Text;
        if ((op == "==" || op == "!=") && !(b.Left.IsKind(SyntaxKind.NullLiteralExpression) || b.Right.IsKind(SyntaxKind.NullLiteralExpression))) op += "=";
        return $"{Sub(b.Left)} {op} {Sub(b.Right)}";
      }
      case PrefixUnaryExpressionSyntax u: return u.OperatorToken.Text + Sub(u.Operand);
      case PostfixUnaryExpressionSyntax u: return Sub(u.Operand) + u.OperatorToken.Text;
      case ConditionalExpressionSyntax c: return $"{Sub(c.Condition)} ? {Sub(c.WhenTrue)} : {Sub(c.WhenFalse)}";
      case AssignmentExpressionSyntax a: return $"{Expr(a.Left)} {a.OperatorToken.Text} {Expr(a.Right)}";
      case ThisExpressionSyntax: UseThis(); return "this";
      case TypeOfExpressionSyntax t: return TypeRef(model.GetTypeInfo(t.Type).Type!);
      case ElementAccessExpressionSyntax ea: return $"{Sub(ea.Expression)}[{Expr(ea.ArgumentList.Arguments[0].Expression)}]";
      case ArrayCreationExpressionSyntax ac: return "[" + string.Join(", ", ac.Initializer?.Expressions.Select(Expr) ?? []) + "]";
      case ParenthesizedLambdaExpressionSyntax pl: return Function(pl.ParameterList, pl.Body, true, Returns(pl));
      case SimpleLambdaExpressionSyntax sl: return Function(SyntaxFactory.ParameterList(SyntaxFactory.SingletonSeparatedList(sl.Parameter)), sl.Body, true, Returns(sl));
      case AnonymousMethodExpressionSyntax am: return Function(am.ParameterList, am.Block, true);
      case InvocationExpressionSyntax inv: return Invocation(inv);
      case ObjectCreationExpressionSyntax oc: return Creation(oc);
      case IdentifierNameSyntax or MemberAccessExpressionSyntax or GenericNameSyntax: return Member(e);
    }
    // Any other expression form, such as a base member access, throws here likewise, where Script#
    // compiles it.
    throw Unsupported(e);
  }

  bool Returns(LambdaExpressionSyntax l) =>
    model.GetTypeInfo(l).ConvertedType is INamedTypeSymbol { DelegateInvokeMethod: { ReturnsVoid: false } };

  // A name or member access that is not called: a value, property, type or method group.
  string Member(ExpressionSyntax e) {
    var info = model.GetSymbolInfo(e);
    var s = info.Symbol ?? info.CandidateSymbols.FirstOrDefault();
    var target = e is MemberAccessExpressionSyntax ma ? ma.Expression : null;
    switch (s) {
      case null: throw Unsupported(e);
      case ILocalSymbol or IParameterSymbol: return Id(s.Name);
      case ITypeSymbol t: return TypeRef(t);
      case INamespaceSymbol: throw Unsupported(e);
    }
    var alias = AttrArg(s, "ScriptAlias");
    if (s is IMethodSymbol && alias == null) {
      // A method group as a delegate: an instance method is bound to its object.
      if (s.IsStatic) return TypeRef(s.ContainingType) + "." + Name(s);
      var obj = target != null ? Sub(target) : This();
      return $"{obj}.{Name(s)}.bind({obj})";
    }
    if (s.IsStatic) return alias ?? TypeRef(s.ContainingType) + "." + Name(s);
    var o = target != null ? Sub(target) : This();
    return alias != null ? alias.Replace("{this}", o) : o + "." + Name(s);
  }

  string This() { UseThis(); return "this"; }

  // Arguments in order; a params array in expanded form gives its elements.
  List<string> Args(IOperation? op) {
    var args = op switch { IInvocationOperation i => i.Arguments, IObjectCreationOperation c => c.Arguments, _ => default };
    var rv = new List<string>();
    foreach (var a in args.OrderBy(a => a.Parameter!.Ordinal)) {
      if (a.ArgumentKind == ArgumentKind.ParamArray && a.Value is IArrayCreationOperation { Initializer: { } init })
        rv.AddRange(init.ElementValues.Select(v => Expr((ExpressionSyntax)v.Syntax)));
      else if (a.ArgumentKind != ArgumentKind.DefaultValue && !a.IsImplicit)
        rv.Add(Expr(a.Syntax is ArgumentSyntax arg ? arg.Expression : (ExpressionSyntax)a.Syntax));
    }
    return rv;
  }

  static string Fill(string code, List<string> args, string? self = null) {
    if (self != null) code = code.Replace("{this}", self);
    return Regex.Replace(code, @"\{\{|\}\}|\{(\d+)\}", m => m.Value == "{{" ? "{" : m.Value == "}}" ? "}" : args[int.Parse(m.Groups[1].Value)]);
  }

  static string Wrap(string x) => Regex.IsMatch(x, @"^[\w$.]+$|^""[^""]*""$") ? x : "(" + x + ")";

  string Invocation(InvocationExpressionSyntax inv) {
    var m = model.GetSymbolInfo(inv).Symbol as IMethodSymbol;
    var args = Args(model.GetOperation(inv));
    var callee = inv.Expression;
    var target = callee is MemberAccessExpressionSyntax ma ? ma.Expression : null;
    if (m == null) throw Unsupported(inv);
    if (m.MethodKind == MethodKind.DelegateInvoke) return $"{Sub(callee)}({string.Join(", ", args)})";
    if (m.ContainingType.Name == "Script" && m.Name == "Literal")
    {
      var code = (string)model.GetConstantValue(inv.ArgumentList.Arguments[0].Expression).Value!;
      return args.Count == 1 ? code : Fill(code, args.Skip(1).Select(Wrap).ToList());
    }
    if (m.ContainingType.Name == "Script" && m.Name == "Value") return $"({Wrap(args[0])} || {Wrap(args[1])})";
    var self = m.IsStatic ? null : target != null ? Sub(target) : This();
    if (Has(m, "ScriptSkip")) return self!;
    var alias = AttrArg(m, "ScriptAlias");
    if (alias != null) {
      if (alias.Contains('{')) return Fill(alias, args.Select(Wrap).ToList(), self);
      return $"{alias}({string.Join(", ", self != null ? args.Prepend(self) : args)})";
    }
    var fn = m.IsStatic ? TypeRef(m.ContainingType) + "." + Name(m) : self + "." + Name(m);
    return $"{fn}({string.Join(", ", args)})";
  }

  string Creation(ObjectCreationExpressionSyntax oc) {
    var t = (INamedTypeSymbol)model.GetTypeInfo(oc).Type!;
    var op = (IObjectCreationOperation)model.GetOperation(oc)!;
    var args = Args(op);
    var sn = AttrArg(t, "ScriptName");
    var inits = oc.Initializer?.Expressions.OfType<AssignmentExpressionSyntax>()
      .Select(a => $"{Name(model.GetSymbolInfo(a.Left).Symbol!)}: {Expr(a.Right)}").ToList() ?? new List<string>();
    if (sn == "Array")
      return op.Arguments.Length == 1 && op.Arguments[0].ArgumentKind != ArgumentKind.ParamArray ? args[0] : "[" + string.Join(", ", args) + "]";
    if (sn == "Object") {
      var pairs = new List<string>();
      for (var i = 0; i + 1 < args.Count; i += 2)
        pairs.Add((args[i].StartsWith("\"") ? args[i] : "[" + args[i] + "]") + ": " + args[i + 1]);
      return "{ " + string.Join(", ", pairs.Concat(inits)) + " }";
    }
    return $"new {TypeRef(t)}({string.Join(", ", args)})";
  }
}
