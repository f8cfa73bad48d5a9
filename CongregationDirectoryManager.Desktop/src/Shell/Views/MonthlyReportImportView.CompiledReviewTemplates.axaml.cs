/*
 * Builds the review screen's item templates as control trees in code: a bound text line, an empty
 * spaced panel, a review row with a label, a note and four action buttons, a wrapping warning
 * hint, and a failed-file entry with three text lines. Each Build method wraps the given service
 * provider in a context, makes the new root control its IntermediateRoot, and does all setup
 * between BeginInit and EndInit on that root. Each child is created, begun and added to its
 * parent's Children first; its classes, content and bindings are set next, between a push and a
 * pop on the context's parent stack. Every binding follows the same order: set
 * ProvideTargetProperty, call ProvideValue on a compiled binding extension with the context as
 * service provider, clear the target, then Bind the result. The methods keep no fields of their
 * own; the context is the only state shared inside a call, and each call creates new controls.
 */
using System;
using System.ComponentModel;
using Avalonia.Animation;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class MonthlyReportImportView : UserControl
{
    private partial class XamlClosure_48
    {
        /// <summary>
        /// Builds one plain text line for the review list, with its text bound to the item it
        /// shows.
        /// </summary>
        public static object Build_4(IServiceProvider a)
        {
            // The context carries the service provider into markup extensions and keeps the parent
            // stack they read while values are resolved.
            CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> b = 
CreateContext(a);
            // Assigned as IntermediateRoot before any property is set, so extensions resolved
            // below can reach the element under construction.
            b.IntermediateRoot = new global::Avalonia.Controls.TextBlock();
            // The root is held as object so it can be cast to ISupportInitialize here and returned
            // untyped at the end, while c below is the typed view used for pushing.
            object d = b.IntermediateRoot;
            ((global::System.ComponentModel.ISupportInitialize)(d)).BeginInit();
            // BeginInit defers the control's initialization until EndInit, so styles and bindings
            // apply once, after every property below is in place.
            global::Avalonia.Controls.TextBlock c = (global::Avalonia.Controls.TextBlock)d;
            // Every PushParent needs a matching PopParent before this method returns, or later
            // extensions resolve against the wrong ancestor.
            b.PushParent(c);
            // e and f are the same TextBlock as d and c under other static types; e is used only
            // for EndInit and f only for Bind.
            object e = d;
            global::Avalonia.Controls.TextBlock f = c;
            // g is typed StyledProperty<string> and is cast to AvaloniaProperty when passed to
            // Bind, so the text binding targets TextBlock.TextProperty.
            global::Avalonia.StyledProperty<global::System.String> g = global::Avalonia.Controls.TextBlock.TextProperty;
            // The INPC accessor re-reads the property whenever the bound item raises
            // PropertyChanged, so the text follows later edits to the item.
            global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension i = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ibn(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            // n is the same context object as b; it is passed to ProvideValue as IServiceProvider,
            // which is how the extension reaches the parent stack and the target property set just
            // below.
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> n = b;
            
// The target property must be set before ProvideValue, because the extension reads it to type the
// binding it returns.
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // ProvideValue returns a CompiledBinding, which Bind below accepts as a BindingBase;
            // the value Bind returns is dropped, so nothing here can later undo the binding.
            global::Avalonia.Data.CompiledBinding o = i.ProvideValue((global::System.IServiceProvider)(n));
            // Reset to null so a later extension on this context never sees this property as its
            // target.
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(f)).Bind((global::Avalonia.AvaloniaProperty)(g), (global::Avalonia.Data.BindingBase)(o));
            // Popped before EndInit, leaving the parent stack as it was when this element was
            // pushed.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(e)).EndInit();
            // The caller receives the TextBlock typed only as object and must cast it to use it as
            // a control.
            return d;
        }
        
        /// <summary>
        /// Builds an empty vertical panel whose only setting is a spacing of 5 between children.
        /// </summary>
        public static object Build_5(IServiceProvider a)
        {
            // No PushParent happens in this method, because no child is built and no markup
            // extension is resolved, so the parent stack is left as CreateContext made it.
            CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> b = 
CreateContext(a);
            b.IntermediateRoot = new global::Avalonia.Controls.StackPanel();
            // c is cast twice, to ISupportInitialize for the init bracket and to AvaloniaObject
            // for SetValue, and it is never held as a StackPanel.
            object c = b.IntermediateRoot;
            ((global::System.ComponentModel.ISupportInitialize)(c)).BeginInit();
            
((global::Avalonia.AvaloniaObject)(c)).SetValue<global::System.Double>(global::Avalonia.Controls.StackPanel.SpacingProperty, 5, (global::Avalonia.Data.BindingPriority)(2));
        
            ((global::System.ComponentModel.ISupportInitialize)(c)).EndInit();
            // The panel is returned with no children; anything it shows must be added by whoever
            // uses the returned object.
            return c;
        }
        
        /// <summary>
        /// Builds one review row: issue label, note, then the overwrite, keep, clear and ignore
        /// buttons, left to right in the order they are added.
        /// </summary>
        public static object Build_6(IServiceProvider a)
        {
            // Each call gets its own context, so the pushes and pops below only need to balance
            // within this one method.
            CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> b = 
CreateContext(a);
            b.IntermediateRoot = new global::Avalonia.Controls.StackPanel();
            // s is the row panel as object; it is used for the final EndInit and as the return
            // value, while c is the typed alias used for pushing and setting properties.
            object s = b.IntermediateRoot;
            ((global::System.ComponentModel.ISupportInitialize)(s)).BeginInit();
            global::Avalonia.Controls.StackPanel c = (global::Avalonia.Controls.StackPanel)s;
            // The row panel stays on the parent stack under each child's push, so while a child's
            // bindings resolve the stack holds the child on top of the row.
            b.PushParent(c);
            // Horizontal, so the label, note and buttons sit on one line; with a spacing of 8,
            // four buttons add 3 gaps of 8, that is 24 pixels between them.
            c.Orientation = global::Avalonia.Layout.Orientation.Horizontal;
            
// Set through the CLR property, so it is a local value, unlike the spacing of 5 in Build_5, which
// goes through SetValue with priority value 2. With six children and a spacing of 8, the row adds
// five gaps, 5 x 8 = 40 pixels between its items.
c.Spacing = 8;
            // u, v and x are further aliases of the same row panel; v is the one whose Children is
            // re-read before each later child is added.
            object u = s;
            global::Avalonia.Controls.StackPanel v = c;
            
            global::Avalonia.Controls.StackPanel x = c;
            // Children is cast to AvaloniaList<Control> for the Add call; the order of the Add
            // calls in this method is the left-to-right order of the row.
            global::Avalonia.Controls.Controls y = ((global::Avalonia.Controls.Panel)(x)).Children;
            // Each child is added to Children right after BeginInit and before its properties and
            // bindings are set, so it is already in the tree when its bindings resolve.
            global::Avalonia.Controls.TextBlock @as = new global::Avalonia.Controls.TextBlock();
            // The label is the first child added, so it sits at index 0 of the row.
            global::Avalonia.Controls.TextBlock d = 
@as;
            ((global::System.ComponentModel.ISupportInitialize)(@as)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(y)).Add((global::Avalonia.Controls.Control)(@as));
            // by is kept for the label's EndInit, while e is the name the child pushes and pops go
            // through, reassigned for each later child.
            global::Avalonia.Controls.TextBlock by = d;
            global::Avalonia.Controls.TextBlock e = by;
            // The child is pushed as parent while its own binding is resolved, then popped before
            // the next sibling is built.
            b.PushParent(e);
            // The class is added before the binding, so style selectors on mri-issue-label can
            // match the label as soon as it is initialized.
            global::Avalonia.Controls.TextBlock @do = 
e;
            ((global::Avalonia.StyledElement)(@do)).Classes.Add("mri-issue-label");
            global::Avalonia.StyledProperty<global::System.String> @if = global::Avalonia.Controls.TextBlock.TextProperty;
            // One property step, whose info comes from idy(), read through the INPC accessor
            // factory, so the label text is refreshed when the row item raises PropertyChanged.
            global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension @in = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.idy(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            // @is is the context again, under another name, handed to ProvideValue as the service
            // provider.
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> @is = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // The target property was set just above, so the binding returned here is built for
            // TextBlock.TextProperty.
            global::Avalonia.Data.CompiledBinding kv = @in.ProvideValue((global::System.IServiceProvider)(@is));
            // Clearing the target right after each ProvideValue keeps every binding in this row
            // from inheriting the one before it.
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(@do)).Bind((global::Avalonia.AvaloniaProperty)(@if), (global::Avalonia.Data.BindingBase)(kv));
            // EndInit on the label runs only after PopParent, matching the pattern used for every
            // child in this row.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(by)).EndInit();
            // The same Children collection as y, read again from v, so the note lands at index 1,
            // right after the label.
            global::Avalonia.Controls.Controls @or = ((global::Avalonia.Controls.Panel)(v)).Children;
            // The note is a second TextBlock built exactly like the label; only its class and its
            // bound property differ.
            global::Avalonia.Controls.TextBlock rb = new global::Avalonia.Controls.TextBlock();
            
global::Avalonia.Controls.TextBlock f = 
rb;
            ((global::System.ComponentModel.ISupportInitialize)(rb)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(@or)).Add((global::Avalonia.Controls.Control)(rb));
            global::Avalonia.Controls.TextBlock sp = f;
            // Reusing e is possible only because the label's push has already been popped, so the
            // stack again has the row on top.
            e = sp;
            b.PushParent(e);
            global::Avalonia.Controls.TextBlock tb = 
e;
            ((global::Avalonia.StyledElement)(tb)).Classes.Add("mri-issue-note");
            global::Avalonia.StyledProperty<global::System.String> to = global::Avalonia.Controls.TextBlock.TextProperty;
            
// The note's text comes from iea(), a different property step from the label's idy(), also read
// through the INPC accessor.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension vm = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.iea(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> @add = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // As with the label, ProvideValue runs while the note is the pushed parent and the
            // text property is the target.
            global::Avalonia.Data.CompiledBinding @and = vm.ProvideValue((global::System.IServiceProvider)(@add));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(tb)).Bind((global::Avalonia.AvaloniaProperty)(to), (global::Avalonia.Data.BindingBase)(@and));
            // Popping the note before the button below is created keeps the stack at the row panel
            // when the next child is pushed.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(sp)).EndInit();
            global::Avalonia.Controls.Controls cls = ((global::Avalonia.Controls.Panel)(v)).Children;
            // The first of four buttons; each is built the same way: class mri-minibtn, a
            // localized Content, a Command binding and an IsVisible binding.
            global::Avalonia.Controls.Button cts = new global::Avalonia.Controls.Button();
            
global::Avalonia.Controls.Button g = 
cts;
            ((global::System.ComponentModel.ISupportInitialize)(cts)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(cls)).Add((global::Avalonia.Controls.Control)(cts));
            // day is the name kept for this button's EndInit, while i is reassigned to each button
            // in turn for push and pop.
            global::Avalonia.Controls.Button day = g;
            global::Avalonia.Controls.Button i = day;
            b.PushParent(i);
            // The Content string is read from Strings once, while the button is built, and is
            // assigned rather than bound, so a later change to what Strings returns does not reach
            // this button.
            global::Avalonia.Controls.Button 
@for = i;
            ((global::Avalonia.StyledElement)(@for)).Classes.Add("mri-minibtn");
            
((global::Avalonia.Controls.ContentControl)(@for)).Content = CongregationDirectoryManager.Core.Localization.Strings.OverwriteAction;
            global::Avalonia.Controls.Button 
@get = 
@for;
            // Each button makes two bindings in a row, each with its own set-and-clear of
            // ProvideTargetProperty, so the Command binding never sees IsVisibleProperty as its
            // target.
            global::Avalonia.StyledProperty<global::System.Windows.Input.ICommand> 
@int = global::Avalonia.Controls.Button.CommandProperty;
            
// Command is bound on the row's item, so each row invokes the command of its own issue.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jbr = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.iec(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            // jbs is the same context, passed on as the service provider for the command binding.
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jbs = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandProperty;
        
            // The command path comes from iec(), which is distinct from the command steps of the
            // other three buttons.
            global::Avalonia.Data.CompiledBinding jbt = jbr.ProvideValue((global::System.IServiceProvider)(jbs));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(@get)).Bind((global::Avalonia.AvaloniaProperty)(@int), (global::Avalonia.Data.BindingBase)(jbt));
            // jbu holds IsVisibleProperty, typed StyledProperty<bool>, so the path below must
            // yield a value the binding can use as a bool.
            global::Avalonia.StyledProperty<global::System.Boolean> jbu = global::Avalonia.Visual.IsVisibleProperty;
            
// Visibility is bound separately from the command, so a hidden button cannot be clicked even when
// its command can execute.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jbv = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ibz(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jbw = b;
            
b.ProvideTargetProperty = global::Avalonia.Visual.IsVisibleProperty;
        
            // This binding is resolved while the overwrite button is still the pushed parent, the
            // same as its command binding above.
            global::Avalonia.Data.CompiledBinding jbx = jbv.ProvideValue((global::System.IServiceProvider)(jbw));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(@for)).Bind((global::Avalonia.AvaloniaProperty)(jbu), (global::Avalonia.Data.BindingBase)(jbx));
            // The button is popped only after both of its bindings are made, and then ended with
            // EndInit on day.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(day)).EndInit();
            // The keep button is the fourth child, at index 3, after the label, the note and the
            // overwrite button.
            global::Avalonia.Controls.Controls jbz = ((global::Avalonia.Controls.Panel)(v)).Children;
            global::Avalonia.Controls.Button jca = new global::Avalonia.Controls.Button();
            
global::Avalonia.Controls.Button n = 
jca;
            ((global::System.ComponentModel.ISupportInitialize)(jca)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(jbz)).Add((global::Avalonia.Controls.Control)(jca));
            global::Avalonia.Controls.Button jcb = n;
            // i now points at the keep button; the overwrite button it held before has already
            // been popped and ended.
            i = jcb;
            b.PushParent(i);
            // The class is the same mri-minibtn as on the other buttons, so one style rule covers
            // all four.
            global::Avalonia.Controls.Button 
jcc = i;
            ((global::Avalonia.StyledElement)(jcc)).Classes.Add("mri-minibtn");
            
((global::Avalonia.Controls.ContentControl)(jcc)).Content = CongregationDirectoryManager.Core.Localization.Strings.KeepDbAction;
            // The keep button's Content was assigned just above from Strings.KeepDbAction, in the
            // same way as the overwrite button's.
            global::Avalonia.Controls.Button 
jcd = 
jcc;
            global::Avalonia.StyledProperty<global::System.Windows.Input.ICommand> 
jce = global::Avalonia.Controls.Button.CommandProperty;
            
// The command step comes from iee(), so this button invokes a different command of the row item
// than the overwrite button.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jcf = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.iee(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jcg = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandProperty;
        
            // ProvideTargetProperty is CommandProperty at this point, set just above and cleared
            // right after.
            global::Avalonia.Data.CompiledBinding jch = jcf.ProvideValue((global::System.IServiceProvider)(jcg));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(jcd)).Bind((global::Avalonia.AvaloniaProperty)(jce), (global::Avalonia.Data.BindingBase)(jch));
            global::Avalonia.StyledProperty<global::System.Boolean> jci = global::Avalonia.Visual.IsVisibleProperty;
            
// Uses the same visibility accessor as the overwrite button, so these two buttons show and hide
// together.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jcj = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ibz(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jck = b;
            
b.ProvideTargetProperty = global::Avalonia.Visual.IsVisibleProperty;
        
            global::Avalonia.Data.CompiledBinding jcl = jcj.ProvideValue((global::System.IServiceProvider)(jck));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(jcc)).Bind((global::Avalonia.AvaloniaProperty)(jci), (global::Avalonia.Data.BindingBase)(jcl));
            // The keep button's pop comes before its EndInit, in the same order as for the
            // children before it.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(jcb)).EndInit();
            // The clear button is the fifth child, at index 4.
            global::Avalonia.Controls.Controls jcn = ((global::Avalonia.Controls.Panel)(v)).Children;
            global::Avalonia.Controls.Button jco = new global::Avalonia.Controls.Button();
            
global::Avalonia.Controls.Button o = 
jco;
            ((global::System.ComponentModel.ISupportInitialize)(jco)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(jcn)).Add((global::Avalonia.Controls.Control)(jco));
            global::Avalonia.Controls.Button jcp = o;
            i = jcp;
            // The stack again holds the row with this button on top while its content, class and
            // two bindings are set.
            b.PushParent(i);
            global::Avalonia.Controls.Button 
jcq = i;
            ((global::Avalonia.StyledElement)(jcq)).Classes.Add("mri-minibtn");
            
((global::Avalonia.Controls.ContentControl)(jcq)).Content = CongregationDirectoryManager.Core.Localization.Strings.Clear;
            // Content was assigned from Strings.Clear just above; it is the only button text here
            // not read from an Action string.
            global::Avalonia.Controls.Button 
jcr = 
jcq;
            global::Avalonia.StyledProperty<global::System.Windows.Input.ICommand> 
jcs = global::Avalonia.Controls.Button.CommandProperty;
            
// The clear command is read through ieg(), its own property step.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jct = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ieg(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jcu = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandProperty;
        
            // The command binding is made before the visibility binding, the same order as for the
            // other buttons.
            global::Avalonia.Data.CompiledBinding jcv = jct.ProvideValue((global::System.IServiceProvider)(jcu));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(jcr)).Bind((global::Avalonia.AvaloniaProperty)(jcs), (global::Avalonia.Data.BindingBase)(jcv));
            global::Avalonia.StyledProperty<global::System.Boolean> jcw = global::Avalonia.Visual.IsVisibleProperty;
            
// The clear and ignore buttons share this visibility accessor and show and hide together, apart
// from the overwrite and keep pair.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jcx = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.iei(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jcy = b;
            
b.ProvideTargetProperty = global::Avalonia.Visual.IsVisibleProperty;
        
            // The visibility step comes from iei(), not from the ibz() that the overwrite and keep
            // buttons use.
            global::Avalonia.Data.CompiledBinding jcz = jcx.ProvideValue((global::System.IServiceProvider)(jcy));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(jcq)).Bind((global::Avalonia.AvaloniaProperty)(jcw), (global::Avalonia.Data.BindingBase)(jcz));
            // After this pop only the row panel remains pushed, ready for the last button.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(jcp)).EndInit();
            // The ignore button is the sixth and last child, at index 5, the rightmost in the row.
            global::Avalonia.Controls.Controls jda = ((global::Avalonia.Controls.Panel)(v)).Children;
            global::Avalonia.Controls.Button jdb = new global::Avalonia.Controls.Button();
            
global::Avalonia.Controls.Button p = 
jdb;
            ((global::System.ComponentModel.ISupportInitialize)(jdb)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(jda)).Add((global::Avalonia.Controls.Control)(jdb));
            global::Avalonia.Controls.Button jdc = p;
            i = jdc;
            b.PushParent(i);
            // Like every button here, the ignore button gets its class before any binding is made.
            global::Avalonia.Controls.Button 
jdd = i;
            ((global::Avalonia.StyledElement)(jdd)).Classes.Add("mri-minibtn");
            
((global::Avalonia.Controls.ContentControl)(jdd)).Content = CongregationDirectoryManager.Core.Localization.Strings.IgnoreAction;
            // Content was assigned from Strings.IgnoreAction just above, before the bindings are
            // made.
            global::Avalonia.Controls.Button 
jde = 
jdd;
            global::Avalonia.StyledProperty<global::System.Windows.Input.ICommand> 
jdf = global::Avalonia.Controls.Button.CommandProperty;
            
// The ignore command's own accessor, next after the clear button's ones.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jdg = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.iek(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jdh = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.Button.CommandProperty;
        
            // The command binding is resolved while the ignore button is the pushed parent.
            global::Avalonia.Data.CompiledBinding jdi = jdg.ProvideValue((global::System.IServiceProvider)(jdh));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(jde)).Bind((global::Avalonia.AvaloniaProperty)(jdf), (global::Avalonia.Data.BindingBase)(jdi));
            global::Avalonia.StyledProperty<global::System.Boolean> jdj = global::Avalonia.Visual.IsVisibleProperty;
            
// iei() is read here a second time, so the ignore button's visibility follows the same item
// property as the clear button's.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension jdk = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.iei(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> jdl = b;
            
b.ProvideTargetProperty = global::Avalonia.Visual.IsVisibleProperty;
        
            // This is the last ProvideValue in the row; the target is cleared just after, leaving
            // the context with no target property.
            global::Avalonia.Data.CompiledBinding jdm = jdk.ProvideValue((global::System.IServiceProvider)(jdl));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(jdd)).Bind((global::Avalonia.AvaloniaProperty)(jdj), (global::Avalonia.Data.BindingBase)(jdm));
            // The ignore button is popped and ended before the row panel's own pop below.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(jdc)).EndInit();
            
// This pops the row panel itself; by now each child push has been matched by a pop.
b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(s)).EndInit();
            // The row panel is returned as object, with its six children already initialized.
            return s;
        }
        
        /// <summary>
        /// Builds a warning hint line that wraps instead of overflowing the list width.
        /// </summary>
        public static object Build_7(IServiceProvider a)
        {
            // Build_7 resolves exactly one binding, so it makes one push and one pop.
            CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> b = 
CreateContext(a);
            b.IntermediateRoot = new global::Avalonia.Controls.TextBlock();
            object d = b.IntermediateRoot;
            ((global::System.ComponentModel.ISupportInitialize)(d)).BeginInit();
            // c, f, g and i all name the same TextBlock; d and e name it as object.
            global::Avalonia.Controls.TextBlock c = (global::Avalonia.Controls.TextBlock)d;
            // The hint is pushed as parent for its own binding, since it has no children.
            b.PushParent(c);
            object e = d;
            global::Avalonia.Controls.TextBlock f = c;
            
// Two classes are added, so styles keyed on mri-hint, on warning, or on both together can match
// this line.
global::Avalonia.Controls.TextBlock g = c;
            ((global::Avalonia.StyledElement)(g)).Classes.Add("mri-hint");
            ((global::Avalonia.StyledElement)(g)).Classes.Add("warning");
            
global::Avalonia.Controls.TextBlock i = f;
            // n holds TextProperty, typed StyledProperty<string>, as the target of the binding
            // below.
            global::Avalonia.StyledProperty<global::System.String> n = global::Avalonia.Controls.TextBlock.TextProperty;
            
            // Built with no path, so the text is bound to the data item itself; the item is shown
            // as text rather than one of its properties.
            global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension o = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
            // p is the context, handed to ProvideValue below like the contexts in the other
            // methods.
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> p = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // With no path, the binding returned reads the DataContext as a whole, unlike every
            // other binding in these methods, which reads one property.
            global::Avalonia.Data.CompiledBinding r = o.ProvideValue((global::System.IServiceProvider)(p));
            // The target is cleared even though no further binding is resolved in this method.
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(i)).Bind((global::Avalonia.AvaloniaProperty)(n), (global::Avalonia.Data.BindingBase)(r));
            
// Wrapping is set after the binding, which is still inside BeginInit, so the order does not change
// layout.
f.TextWrapping = global::Avalonia.Media.TextWrapping.Wrap;
            // The pop comes after the wrapping is set, so the hint is off the stack only once all
            // its properties are in place.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(e)).EndInit();
            // The hint is returned as object, typed as the TextBlock created above.
            return d;
        }
        
        /// <summary>
        /// Builds one failed-file entry: the file line, then two reason lines stacked under it.
        /// </summary>
        public static object Build_8(IServiceProvider a)
        {
            // Build_8 builds a three-line entry whose nested pushes go at most two deep, the entry
            // panel and one line.
            CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> b = 
CreateContext(a);
            b.IntermediateRoot = new global::Avalonia.Controls.StackPanel();
            // i is the entry panel as object; it is the value returned, while n, the same object,
            // is used for EndInit.
            object i = b.IntermediateRoot;
            ((global::System.ComponentModel.ISupportInitialize)(i)).BeginInit();
            // No Orientation is set, so the panel keeps StackPanel's default vertical layout and
            // its three lines stack top to bottom.
            global::Avalonia.Controls.StackPanel c = (global::Avalonia.Controls.StackPanel)i;
            b.PushParent(c);
            object n = i;
            // The class wizard-fail-item goes on the panel itself; the lines inside carry their
            // own mri-fail classes.
            global::Avalonia.Controls.StackPanel o = c;
            ((global::Avalonia.StyledElement)(o)).Classes.Add("wizard-fail-item");
            
            // Children is read through o, which is the same panel as c and i.
            global::Avalonia.Controls.Controls r = ((global::Avalonia.Controls.Panel)(o)).Children;
            // The first line added is the file line, at index 0, above both reason lines.
            global::Avalonia.Controls.TextBlock s = new global::Avalonia.Controls.TextBlock();
            global::Avalonia.Controls.TextBlock d = 
s;
            ((global::System.ComponentModel.ISupportInitialize)(s)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(r)).Add((global::Avalonia.Controls.Control)(s));
            global::Avalonia.Controls.TextBlock u = d;
            global::Avalonia.Controls.TextBlock e = u;
            // The file line is pushed on top of the entry panel while its class and binding are
            // set.
            b.PushParent(e);
            global::Avalonia.Controls.TextBlock v = 
e;
            ((global::Avalonia.StyledElement)(v)).Classes.Add("mri-fail-file");
            global::Avalonia.StyledProperty<global::System.String> y = global::Avalonia.Controls.TextBlock.TextProperty;
            
// The file line's text is read through ifm() with the INPC accessor, so it is refreshed when the
// entry item raises PropertyChanged.
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension @as = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ifm(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> by = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // ProvideValue runs with the file line pushed and TextProperty as the target.
            global::Avalonia.Data.CompiledBinding @do = @as.ProvideValue((global::System.IServiceProvider)(by));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(v)).Bind((global::Avalonia.AvaloniaProperty)(y), (global::Avalonia.Data.BindingBase)(@do));
            // Popped before the next line is built, leaving only the entry panel on the stack.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(u)).EndInit();
            global::Avalonia.Controls.Controls @in = ((global::Avalonia.Controls.Panel)(o)).Children;
            
// The second line, at index 1, is the first of two reason lines.
global::Avalonia.Controls.TextBlock @is = new global::Avalonia.Controls.TextBlock();
            global::Avalonia.Controls.TextBlock f = 
@is;
            ((global::System.ComponentModel.ISupportInitialize)(@is)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(@in)).Add((global::Avalonia.Controls.Control)(@is));
            global::Avalonia.Controls.TextBlock kv = f;
            // e is reassigned to the new line, as in Build_6; the file line has already been
            // popped.
            e = kv;
            b.PushParent(e);
            // mri-fail-reason is also used on the third line, so the two reason lines share one
            // style and differ only in what they show.
            global::Avalonia.Controls.TextBlock on = 
e;
            ((global::Avalonia.StyledElement)(on)).Classes.Add("mri-fail-reason");
            global::Avalonia.StyledProperty<global::System.String> @or = global::Avalonia.Controls.TextBlock.TextProperty;
            
// The first reason line reads through ifp().
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension rb = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ifp(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> sp = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // The target was set to TextProperty just above and is cleared right after this call.
            global::Avalonia.Data.CompiledBinding tb = rb.ProvideValue((global::System.IServiceProvider)(sp));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(on)).Bind((global::Avalonia.AvaloniaProperty)(@or), (global::Avalonia.Data.BindingBase)(tb));
            // Popped and ended before the third line is created, in the same order as the file
            // line.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(kv)).EndInit();
            // The third line, at index 2, is added to the same Children collection, read again
            // from o.
            global::Avalonia.Controls.Controls to = ((global::Avalonia.Controls.Panel)(o)).Children;
            global::Avalonia.Controls.TextBlock vm = new global::Avalonia.Controls.TextBlock();
            
global::Avalonia.Controls.TextBlock g = 
vm;
            ((global::System.ComponentModel.ISupportInitialize)(vm)).BeginInit();
            ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)(to)).Add((global::Avalonia.Controls.Control)(vm));
            global::Avalonia.Controls.TextBlock @add = g;
            e = @add;
            // The second reason line is pushed while its class and binding are set.
            b.PushParent(e);
            global::Avalonia.Controls.TextBlock @and = 
e;
            ((global::Avalonia.StyledElement)(@and)).Classes.Add("mri-fail-reason");
            global::Avalonia.StyledProperty<global::System.String> bar = global::Avalonia.Controls.TextBlock.TextProperty;
            
// The second reason line reads through ifs(), a different step from the first reason line's ifp().
global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension cls = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Data.CompiledBindingPathBuilder().Property(CompiledAvaloniaXaml.XamlIlHelpers.ifs(), new global::System.Func<global::System.WeakReference<global::System.Object>, global::Avalonia.Data.Core.IPropertyInfo, global::Avalonia.Data.Core.Plugins.IPropertyAccessor>(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)).Build());
            global::CompiledAvaloniaXaml.XamlIlContext.Context<global::CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportImportView> cts = b;
            
b.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
        
            // The last ProvideValue of this method; once the target is cleared below, the context
            // has no target property left.
            global::Avalonia.Data.CompiledBinding day = cls.ProvideValue((global::System.IServiceProvider)(cts));
            b.ProvideTargetProperty = null;
            ((global::Avalonia.AvaloniaObject)(@and)).Bind((global::Avalonia.AvaloniaProperty)(bar), (global::Avalonia.Data.BindingBase)(day));
            // The second reason line's pop balances its own push; the panel's pop follows.
            b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(@add)).EndInit();
            
// Pops the entry panel last, after both reason lines have popped themselves.
b.PopParent();
            ((global::System.ComponentModel.ISupportInitialize)(n)).EndInit();
            // Returns the panel that was set as the intermediate root.
            return i;
        }
    }
}
