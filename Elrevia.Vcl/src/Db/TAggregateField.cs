/*
 * Implements a hidden field whose value is an aggregate supplied by its owning dataset: value and
 * text reads all go through DataSet.GetAggregateValue. Changing Active, GroupingLevel, IndexName
 * or Expression calls Reset. When a dataset is attached and the component is not loading, Reset
 * either asks the dataset to rebuild the aggregate inside a designer BeginDesign/EndDesign bracket
 * or calls CheckInactive. If Reset throws, the setter restores its backing field and rethrows.
 * Display-only settings (Precision, currency, DisplayFormat) just raise PropertyChanged. A nested
 * metaclass creates instances for the framework.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Resources;
using Elrevia.Vcl;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;
using Elrevia.Delphi.Contnrs;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.DBConsts;

namespace Elrevia.Vcl.Db
{
  public class TAggregateField : TField
  {
    internal bool FActive = false ;
    internal bool FCurrency = false ;
    internal string FDisplayName ;
    internal string FDisplayFormat ;
    internal string FExpression ;
    internal int FGroupingLevel = 0 ;
    internal string FIndexName ;
    internal object FHandle = null ;
    internal int FPrecision = 0 ;
    /// <summary>
    /// Selects the formatting branch in GetText. It is set directly through ResultType and triggers
    /// no reset.
    /// </summary>
    internal TFieldType FResultType ;
    /// <summary>
    /// Virtual so derived types can store the handle differently. Here it is kept as-is and not
    /// interpreted.
    /// </summary>
    internal virtual void SetHandle( object Value )
    {
      FHandle = Value ;
    }

    #region Property Active read FActive write SetActive default false 
    /// <summary>
    /// On a real change, the new state is applied first so that Reset sees it.
    /// </summary>
    internal void SetActive( bool Value )
    {
      if( Value != FActive )
      {
        FActive = Value ;
        try
        {
          Reset( ) ;
        }
        catch( System.Exception E )
        {
          object _E438 = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ( (System.Runtime.CompilerServices.RuntimeWrappedException)E ).WrappedException : E ;
          Elrevia.Delphi.System.Unit.LastException = _E438 ;
          // On failure the field ends up inactive, whatever the previous state was.
          FActive = false ;
          throw ;
        }
      }
    }
    #endregion
    internal virtual object GetHandle()
    {
      return FHandle ;
    }

    #region Property GroupingLevel read FGroupingLevel write SetGroupingLevel default 0 
    /// <summary>
    /// The old level is saved so that a failed Reset leaves the property unchanged.
    /// </summary>
    internal void SetGroupingLevel( int Value )
    {
      if( Value != FGroupingLevel )
      {
        int Old = FGroupingLevel ;
        try
        {
          FGroupingLevel = Value ;
          Reset( ) ;
        }
        catch( System.Exception E )
        {
          object _E439 = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ( (System.Runtime.CompilerServices.RuntimeWrappedException)E ).WrappedException : E ;
          Elrevia.Delphi.System.Unit.LastException = _E439 ;
          FGroupingLevel = Old ;
          throw ;
        }
      }
    }
    #endregion
    #region Property IndexName read FIndexName write SetIndexName stored False 
    internal void SetIndexName( string Value )
    {
      string OldValue = null ;
      // A non-zero result from StringsVcl is treated as a change; equal names do nothing.
      if( Elrevia.Delphi.System.Unit.StringsVcl( Value, FIndexName ) != 0 )
      {
        try
        {
          OldValue = FIndexName ;
          FIndexName = Value ;
          Reset( ) ;
        }
        catch( System.Exception E )
        {
          object _E440 = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ( (System.Runtime.CompilerServices.RuntimeWrappedException)E ).WrappedException : E ;
          Elrevia.Delphi.System.Unit.LastException = _E440 ;
          FIndexName = OldValue ;
          throw ;
        }
      }
    }
    #endregion
    #region Property Expression read FExpression write SetExpression stored False 
    internal void SetExpression( string Value )
    {
      string OldValue = null ;
      // Same rollback pattern as SetIndexName: the expression only sticks if Reset succeeds.
      if( Elrevia.Delphi.System.Unit.StringsVcl( Value, FExpression ) != 0 )
      {
        try
        {
          OldValue = FExpression ;
          FExpression = Value ;
          Reset( ) ;
        }
        catch( System.Exception E )
        {
          object _E441 = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ( (System.Runtime.CompilerServices.RuntimeWrappedException)E ).WrappedException : E ;
          Elrevia.Delphi.System.Unit.LastException = _E441 ;
          FExpression = OldValue ;
          throw ;
        }
      }
    }
    #endregion
    #region Property Precision read FPrecision write SetPrecision default 15 
    /// <summary>
    /// Clamped to the range 2..15 before comparing. For example, 20 becomes 15 and 0 becomes 2, so
    /// a clamped value equal to the current one raises no notification.
    /// </summary>
    internal void SetPrecision( int Value )
    {
      if( Value < 2 )
        Value = 2 ;
      if( Value > 15 )
        Value = 15 ;
      if( FPrecision != Value )
      {
        FPrecision = Value ;
        PropertyChanged( false ) ;
      }
    }
    #endregion
    #region Property currency read FCurrency write SetCurrency default false 
    internal void SetCurrency( bool Value )
    {
      if( FCurrency != Value )
      {
        FCurrency = Value ;
        PropertyChanged( false ) ;
      }
    }
    #endregion
    /// <summary>
    /// The field holds no value of its own. Each read asks the dataset afresh and converts the
    /// variant to text.
    /// </summary>
    protected internal override string GetAsString()
    {
      return Elrevia.Vcl.Variants.Unit.VarToStr( DataSet.GetAggregateValue( this ) ) ;
    }

    [return: Elrevia.Vcl.Variants.Variant]
    protected internal override object GetAsVariant()
    {
      return DataSet.GetAggregateValue( this ) ;
    }

    /// <summary>
    /// Builds display text (DisplayText true) or edit text from the dataset's aggregate value,
    /// formatted according to ResultType.
    /// </summary>
    protected internal override void GetText( ref string Text, bool DisplayText )
    {
      string ST = null ;
      // Starts empty so that a null aggregate value yields an empty string.
      Text = "" ;
      object V = DataSet.GetAggregateValue( this ) ;
      if( !Elrevia.Vcl.Variants.Unit.VarIsNull( V ) )
      {
        TFloatFormat ff ;
        int fd = 0 ;
        switch( FResultType )
        {
          case TFieldType.ftFloat:
          case TFieldType.ftCurrency:
            if( DisplayText )
            {
              ST = FDisplayFormat ;
            }
            // ST is only taken from DisplayFormat when displaying, so edit text always uses the
            // numeric fallback below.
            if( Elrevia.Delphi.System.Unit.StringsVcl( ST, "" ) == 0 )
            {
              // Currency values use the currency format for display but fixed notation for
              // editing, both with CurrencyDecimals digits. Non-currency values use general
              // format, where the digits argument is 0.
              if( FCurrency )
              {
                if( DisplayText )
                {
                  ff = TFloatFormat.ffCurrency ;
                }
                else
                {
                  ff = TFloatFormat.ffFixed ;
                }
                fd = SysUtils.Unit.CurrencyDecimals ;
              }
              else
              {
                ff = TFloatFormat.ffGeneral ;
                fd = 0 ;
              }
              // FPrecision, 15 unless changed, caps the significant digits.
              Text = SysUtils.Unit.FloatToStrF( Elrevia.Vcl.Variants.VariantHelper.op_Implicit( V ), ff, FPrecision, fd ) ;
            }
            else
            {
              Text = SysUtils.Unit.FormatFloat( ST, Elrevia.Vcl.Variants.VariantHelper.op_Implicit( V ) ) ;
            }
            break ;
          case TFieldType.ftDate:
          case TFieldType.ftTime:
          case TFieldType.ftDateTime:
            // The custom format applies only to display text and only when it is non-empty.
            if( DisplayText && ( Elrevia.Delphi.System.Unit.StringsVcl( FDisplayFormat, "" ) != 0 ) )
            {
              ST = FDisplayFormat ;
            }
            else
            {
              // This inner choice keys on DataType rather than ResultType. For any DataType other
              // than ftDate or ftTime, ST stays null.
              switch( DataType )
              {
                case TFieldType.ftDate:
                  ST = SysUtils.Unit.ShortDateFormat ;
                  break ;
                case TFieldType.ftTime:
                  ST = SysUtils.Unit.LongTimeFormat ;
                  break ;
              }
            }
            SysUtils.Unit.DateTimeToString( ref Text, ST, Elrevia.Vcl.Variants.VariantHelper.op_Implicit( V ) ) ;
            break ;
          default:
            // Any other result type falls back to the variant's plain string conversion.
            Text = Elrevia.Vcl.Variants.Unit.VarToStr( V ) ;
            break ;
        }
      }
    }

    /// <summary>
    /// Reset does nothing without a dataset or while the component is still loading, so property
    /// values read during loading are applied without side effects.
    /// </summary>
    protected internal void Reset()
    {
      // Without a designer, the dataset's CheckInactive is called instead. Any exception
      // propagates to the calling setter, which rolls back its value.
      if( ( DataSet != null ) && ( ( TComponentHelper.get_ComponentState( this ) & TComponentState.csLoading ) == 0 ) )
        if( DataSet.FDesigner != null )
        {
          // The rebuild runs between BeginDesign and EndDesign, and the finally block makes sure
          // EndDesign runs even if ResetAggField throws.
          DataSet.Designer.BeginDesign( ) ;
          try
          {
            DataSet.ResetAggField( this ) ;
          }
          finally
          {
            DataSet.Designer.EndDesign( ) ;
          }
        }
        else
          DataSet.CheckInactive( ) ;
    }

    protected internal void SetDisplayFormat( [In] string Value )
    {
      // Only a differing format string updates the field and raises PropertyChanged.
      if( ( Elrevia.Delphi.System.Unit.StringsVcl( FDisplayFormat, Value ) ) != 0 )
      {
        FDisplayFormat = Value ;
        PropertyChanged( false ) ;
      }
    }

    /// <summary>
    /// New instances start with an unknown data type, hidden, marked as aggregate kind, with
    /// precision at the upper bound that SetPrecision allows.
    /// </summary>
    public TAggregateField( System.ComponentModel.Component AOwner ) : base( AOwner )
    {
      SetDataType( TFieldType.ftUnknown ) ;
      FVisible = false ;
      FFieldKind = TFieldKind.fkAggregate ;
      FPrecision = 15 ;
    }
    #region Property Handle: object
    [Browsable(false)]
    public object Handle
    {
      get
      {
        return GetHandle( ) ;
      }
      set
      {
        SetHandle( value ) ;
      }
    }
    #endregion
    #region Property ResultType: TFieldType
    /// <summary>
    /// Not shown in property browsers. The value is assigned directly with no validation.
    /// </summary>
    [Browsable(false)]
    public TFieldType ResultType
    {
      get
      {
        return FResultType ;
      }
      set
      {
        FResultType = value ;
      }
    }
    #endregion
    #region Property Active: bool
    [Browsable(true)]
    [DefaultValue((short)0)]
    public bool Active
    {
      get
      {
        return FActive ;
      }
      set
      {
        SetActive( value ) ;
      }
    }
    #endregion
    #region Property currency: bool
    [Browsable(true)]
    [DefaultValue((short)0)]
    public bool currency
    {
      get
      {
        return FCurrency ;
      }
      set
      {
        SetCurrency( value ) ;
      }
    }
    #endregion
    #region Property DisplayName: string
    /// <summary>
    /// Stored as given, with no notification or reset.
    /// </summary>
    [Browsable(true)]
    public string DisplayName
    {
      get
      {
        return FDisplayName ;
      }
      set
      {
        FDisplayName = value ;
      }
    }
    #endregion
    #region Property DisplayFormat: string
    [Browsable(true)]
    public string DisplayFormat
    {
      get
      {
        return FDisplayFormat ;
      }
      [param: In]
      set
      {
        SetDisplayFormat( value ) ;
      }
    }
    #endregion
    #region Property Expression: string
    [Browsable(true)]
    public string Expression
    {
      get
      {
        return FExpression ;
      }
      set
      {
        SetExpression( value ) ;
      }
    }
    #endregion
    #region Property FieldKind: TFieldKind
    [Browsable(true)]
    [DefaultValue((short)4)]
    public TFieldKind FieldKind
    {
      get
      {
        return base.FieldKind ;
      }
      set
      {
        base.FieldKind = value ;
      }
    }
    #endregion
    #region Property GroupingLevel: int
    [Browsable(true)]
    [DefaultValue(0)]
    public int GroupingLevel
    {
      get
      {
        return FGroupingLevel ;
      }
      set
      {
        SetGroupingLevel( value ) ;
      }
    }
    #endregion
    #region Property IndexName: string
    [Browsable(true)]
    public string IndexName
    {
      get
      {
        return FIndexName ;
      }
      set
      {
        SetIndexName( value ) ;
      }
    }
    #endregion
    #region Property Precision: int
    [Browsable(true)]
    [DefaultValue(15)]
    public int Precision
    {
      get
      {
        return FPrecision ;
      }
      set
      {
        SetPrecision( value ) ;
      }
    }
    #endregion
    #region Property Visible: bool
    [Browsable(true)]
    [DefaultValue((short)0)]
    public bool Visible
    {
      get
      {
        return base.Visible ;
      }
      set
      {
        base.Visible = value ;
      }
    }
    #endregion
    #region Static constructor to initialize the class.
    /// <summary>
    /// Makes Unit's type initializer run before this class is first used.
    /// </summary>
    static TAggregateField()
    {
      System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof( Unit ).TypeHandle ) ;
    }

	#pragma warning disable 1591

    [ComVisible(false), CLSCompliant(false)]
    public class TAggregateFieldClassInfo : TField.TFieldClass
    {
      public static TAggregateField.TAggregateFieldClassInfo Instance18 ;
      public TAggregateFieldClassInfo()
      {
        FInstanceTypeHandle = typeof( TAggregateField ).TypeHandle ;
        FClassParent = TField.TFieldClass.Instance ;
      }
      #region Static constructor to initialize the class metaclass.
      static TAggregateFieldClassInfo()
      {
        // The metaclass instance exists before TAggregateField's own initializer is forced to run.
        TAggregateField.TAggregateFieldClassInfo.Instance18 = new TAggregateField.TAggregateFieldClassInfo()  ;
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor( typeof( TAggregateField ).TypeHandle ) ;
      }
      #endregion
      /// <summary>
      /// Lets framework code create this field type through the metaclass, given only an owner.
      /// </summary>
      public override object CreateComponent( System.ComponentModel.Component AOwner ) => new TAggregateField( AOwner ) ;
    }

	#pragma warning restore 1591

    #endregion
  }
}
