/*
 * Holds the configuration a limit alarm is judged against: four limits, four base limits, four
 * deadbands and four severities, all nullable, where null means not configured. Evaluate throws
 * here, so only a subclass that overrides it can check values; ExclusiveLimitAlarmModel reads the
 * limits, deadbands and severities but not the base limits. The template constructor copies each
 * value the template has set, and UpdateEvent publishes each set value to the event fields that
 * subscribers asked for.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
  /// <summary>
  /// The type for objects that provide notifications of Alarm conditions.
  /// One of its subtypes should be used for an instance of a LimitAlarm.
  /// </summary>
  [UaTypeDefinition(NodeId = 2955u, NamespaceUri = "http://opcfoundation.org/UA/")]
  public class LimitAlarmModel : AlarmConditionModel
  {
    /// <summary>
    /// Evaluate a value (implemented in concrete sub-types).
    /// </summary>
    /// <param name="value">The value to be evaluated.</param>
    /// <exception cref="NotSupportedException">Thrown for this class; only subtypes can use it.</exception>
    public virtual void Evaluate(double value)
    {
      throw new NotSupportedException("Use a proper subclass of LimitAlarmModel");
    }

    /// <summary>
    /// Chains to the template constructor with null, so every property starts null and no field
    /// handles exist yet.
    /// </summary>
    public LimitAlarmModel() : this(null) { }

    public LimitAlarmModel(LimitAlarmModel template) : base(template)
    {
      // The FieldHandle object is shared by reference with the template, so an instance and its
      // template fill and reuse the same handles. A null template leaves it null until the first
      // UpdateEvent.
      m_FieldHandles = template != null ? template.m_FieldHandles : null;

      if (template != null)
      {
        // Only values the template has set are assigned, so unset ones keep this instance's null
        // and their setters are never called. For example, a template with HighLimit 80 and no
        // LowLimit gives a copy with HighLimit 80 and LowLimit null.
        if (template.BaseHighHighLimit.HasValue)
        {
          BaseHighHighLimit = template.BaseHighHighLimit;
        }
        if (template.BaseHighLimit.HasValue)
        {
          BaseHighLimit = template.BaseHighLimit;
        }
        if (template.BaseLowLimit.HasValue)
        {
          BaseLowLimit = template.BaseLowLimit;
        }
        if (template.BaseLowLowLimit.HasValue)
        {
          BaseLowLowLimit = template.BaseLowLowLimit;
        }
        if (template.HighDeadband.HasValue)
        {
          HighDeadband = template.HighDeadband;
        }
        if (template.HighHighDeadband.HasValue)
        {
          HighHighDeadband = template.HighHighDeadband;
        }
        if (template.HighHighLimit.HasValue)
        {
          HighHighLimit = template.HighHighLimit;
        }
        if (template.HighLimit.HasValue)
        {
          HighLimit = template.HighLimit;
        }
        if (template.LowDeadband.HasValue)
        {
          LowDeadband = template.LowDeadband;
        }
        if (template.LowLimit.HasValue)
        {
          LowLimit = template.LowLimit;
        }
        if (template.LowLowDeadband.HasValue)
        {
          LowLowDeadband = template.LowLowDeadband;
        }
        if (template.LowLowLimit.HasValue)
        {
          LowLowLimit = template.LowLowLimit;
        }
        // Severities are copied the same way; a null severity makes ExclusiveLimitAlarmModel use
        // its default of 700 or 900 instead.
        if (template.SeverityHigh.HasValue)
        {
          SeverityHigh = template.SeverityHigh;
        }
        if (template.SeverityHighHigh.HasValue)
        {
          SeverityHighHigh = template.SeverityHighHigh;
        }
        if (template.SeverityLow.HasValue)
        {
          SeverityLow = template.SeverityLow;
        }
        if (template.SeverityLowLow.HasValue)
        {
          SeverityLowLow = template.SeverityLowLow;
        }
      }
    }

    /// <summary>
    /// One handle per property, named after it; an int field starts at zero, and zero marks a
    /// handle the event manager has not created yet.
    /// </summary>
    private class FieldHandle
    {
      public int BaseHighHighLimit;
      public int BaseHighLimit;
      public int BaseLowLimit;
      public int BaseLowLowLimit;
      public int HighDeadband;
      public int HighHighDeadband;
      public int HighHighLimit;
      public int HighLimit;
      public int LowDeadband;
      public int LowLimit;
      public int LowLowDeadband;
      public int LowLowLimit;
      public int SeverityHigh;
      public int SeverityHighHigh;
      public int SeverityLow;
      public int SeverityLowLow;
    }

    private FieldHandle m_FieldHandles;

    /// <summary>
    /// Each setter passes SetField a ref to its backing field and the property name as a literal
    /// string; the string is not updated when the property is renamed.
    /// </summary>
    private double? m_BaseHighHighLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? BaseHighHighLimit
    {
      get { return m_BaseHighHighLimit; }
      set { this.SetField(ref m_BaseHighHighLimit, value, "BaseHighHighLimit"); }
    }

    /// <summary>
    /// Like the other base limits, BaseHighLimit is stored, copied and published here, but Evaluate
    /// in ExclusiveLimitAlarmModel does not read it.
    /// </summary>
    private double? m_BaseHighLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? BaseHighLimit
    {
      get { return m_BaseHighLimit; }
      set { this.SetField(ref m_BaseHighLimit, value, "BaseHighLimit"); }
    }

    private double? m_BaseLowLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? BaseLowLimit
    {
      get { return m_BaseLowLimit; }
      set { this.SetField(ref m_BaseLowLimit, value, "BaseLowLimit"); }
    }

    private double? m_BaseLowLowLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? BaseLowLowLimit
    {
      get { return m_BaseLowLowLimit; }
      set { this.SetField(ref m_BaseLowLowLimit, value, "BaseLowLowLimit"); }
    }

    /// <summary>
    /// Deadbands give hysteresis in ExclusiveLimitAlarmModel. While the alarm is in High,
    /// HighDeadband is subtracted from HighLimit, so with HighLimit 80 and HighDeadband 3 it stays
    /// High down to 77. A null deadband means no hysteresis.
    /// </summary>
    private double? m_HighDeadband;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? HighDeadband
    {
      get { return m_HighDeadband; }
      set { this.SetField(ref m_HighDeadband, value, "HighDeadband"); }
    }

    private double? m_HighHighDeadband;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? HighHighDeadband
    {
      get { return m_HighHighDeadband; }
      set { this.SetField(ref m_HighHighDeadband, value, "HighHighDeadband"); }
    }

    /// <summary>
    /// A null HighHighLimit never matches in ExclusiveLimitAlarmModel.Evaluate, even though
    /// GetValueOrDefault there yields 0, because that check also requires the limit to be non-null.
    /// </summary>
    private double? m_HighHighLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? HighHighLimit
    {
      get { return m_HighHighLimit; }
      set { this.SetField(ref m_HighHighLimit, value, "HighHighLimit"); }
    }

    private double? m_HighLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? HighLimit
    {
      get { return m_HighLimit; }
      set { this.SetField(ref m_HighLimit, value, "HighLimit"); }
    }

    /// <summary>
    /// Low deadbands are added to their limit instead: LowLimit 20 with LowDeadband 3 keeps a Low
    /// alarm until the value rises above 23.
    /// </summary>
    private double? m_LowDeadband;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? LowDeadband
    {
      get { return m_LowDeadband; }
      set { this.SetField(ref m_LowDeadband, value, "LowDeadband"); }
    }

    private double? m_LowLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? LowLimit
    {
      get { return m_LowLimit; }
      set { this.SetField(ref m_LowLimit, value, "LowLimit"); }
    }

    private double? m_LowLowDeadband;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? LowLowDeadband
    {
      get { return m_LowLowDeadband; }
      set { this.SetField(ref m_LowLowDeadband, value, "LowLowDeadband"); }
    }

    private double? m_LowLowLimit;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public double? LowLowLimit
    {
      get { return m_LowLowLimit; }
      set { this.SetField(ref m_LowLowLimit, value, "LowLowLimit"); }
    }

    /// <summary>
    /// Severities are ushort, the type Evaluate assigns to Severity; null defers to the defaults
    /// there.
    /// </summary>
    private ushort? m_SeverityHigh;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public ushort? SeverityHigh
    {
      get { return m_SeverityHigh; }
      set { this.SetField(ref m_SeverityHigh, value, "SeverityHigh"); }
    }

    private ushort? m_SeverityHighHigh;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public ushort? SeverityHighHigh
    {
      get { return m_SeverityHighHigh; }
      set { this.SetField(ref m_SeverityHighHigh, value, "SeverityHighHigh"); }
    }

    private ushort? m_SeverityLow;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public ushort? SeverityLow
    {
      get { return m_SeverityLow; }
      set { this.SetField(ref m_SeverityLow, value, "SeverityLow"); }
    }

    private ushort? m_SeverityLowLow;
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public ushort? SeverityLowLow
    {
      get { return m_SeverityLowLow; }
      set { this.SetField(ref m_SeverityLowLow, value, "SeverityLowLow"); }
    }

    /// <summary>
    /// Sets the base class's fields first, then adds one field per set property. A null property is
    /// skipped entirely, so no handle is created for it and the event carries no value for it; once
    /// it has a value, the next event creates its handle.
    /// </summary>
    public override void UpdateEvent(GenericEvent e)
    {
      base.UpdateEvent(e);

      if (m_FieldHandles == null)
      {
        m_FieldHandles = new FieldHandle();
      }
      if (BaseHighHighLimit != null)
      {
        if (m_FieldHandles.BaseHighHighLimit == 0)
        {
          // Unlike the LimitState paths in ExclusiveLimitAlarmModel, these handles are created
          // from the bare property name rather than a path built with e.ToPath.
          m_FieldHandles.BaseHighHighLimit = e.Manager.CreateFieldHandle("BaseHighHighLimit");
        }
        // The value is set only when a subscriber asked for this field; the handle is created
        // either way, but only once.
        if (e.Manager.IsSubscribed(m_FieldHandles.BaseHighHighLimit))
        {
          e.Set(m_FieldHandles.BaseHighHighLimit, BaseHighHighLimit.Value);
        }
      }
      if (BaseHighLimit != null)
      {
        if (m_FieldHandles.BaseHighLimit == 0)
        {
          m_FieldHandles.BaseHighLimit = e.Manager.CreateFieldHandle("BaseHighLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.BaseHighLimit))
        {
          e.Set(m_FieldHandles.BaseHighLimit, BaseHighLimit.Value);
        }
      }
      if (BaseLowLimit != null)
      {
        if (m_FieldHandles.BaseLowLimit == 0)
        {
          m_FieldHandles.BaseLowLimit = e.Manager.CreateFieldHandle("BaseLowLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.BaseLowLimit))
        {
          e.Set(m_FieldHandles.BaseLowLimit, BaseLowLimit.Value);
        }
      }
      if (BaseLowLowLimit != null)
      {
        if (m_FieldHandles.BaseLowLowLimit == 0)
        {
          m_FieldHandles.BaseLowLowLimit = e.Manager.CreateFieldHandle("BaseLowLowLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.BaseLowLowLimit))
        {
          e.Set(m_FieldHandles.BaseLowLowLimit, BaseLowLowLimit.Value);
        }
      }
      if (HighDeadband != null)
      {
        if (m_FieldHandles.HighDeadband == 0)
        {
          m_FieldHandles.HighDeadband = e.Manager.CreateFieldHandle("HighDeadband");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.HighDeadband))
        {
          e.Set(m_FieldHandles.HighDeadband, HighDeadband.Value);
        }
      }
      if (HighHighDeadband != null)
      {
        if (m_FieldHandles.HighHighDeadband == 0)
        {
          m_FieldHandles.HighHighDeadband = e.Manager.CreateFieldHandle("HighHighDeadband");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.HighHighDeadband))
        {
          e.Set(m_FieldHandles.HighHighDeadband, HighHighDeadband.Value);
        }
      }
      // HighHighLimit is published under its own handle, separate from BaseHighHighLimit, so both
      // can appear in the same event.
      if (HighHighLimit != null)
      {
        if (m_FieldHandles.HighHighLimit == 0)
        {
          m_FieldHandles.HighHighLimit = e.Manager.CreateFieldHandle("HighHighLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.HighHighLimit))
        {
          e.Set(m_FieldHandles.HighHighLimit, HighHighLimit.Value);
        }
      }
      if (HighLimit != null)
      {
        if (m_FieldHandles.HighLimit == 0)
        {
          m_FieldHandles.HighLimit = e.Manager.CreateFieldHandle("HighLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.HighLimit))
        {
          e.Set(m_FieldHandles.HighLimit, HighLimit.Value);
        }
      }
      if (LowDeadband != null)
      {
        if (m_FieldHandles.LowDeadband == 0)
        {
          m_FieldHandles.LowDeadband = e.Manager.CreateFieldHandle("LowDeadband");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.LowDeadband))
        {
          e.Set(m_FieldHandles.LowDeadband, LowDeadband.Value);
        }
      }
      if (LowLimit != null)
      {
        if (m_FieldHandles.LowLimit == 0)
        {
          m_FieldHandles.LowLimit = e.Manager.CreateFieldHandle("LowLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.LowLimit))
        {
          e.Set(m_FieldHandles.LowLimit, LowLimit.Value);
        }
      }
      if (LowLowDeadband != null)
      {
        if (m_FieldHandles.LowLowDeadband == 0)
        {
          m_FieldHandles.LowLowDeadband = e.Manager.CreateFieldHandle("LowLowDeadband");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.LowLowDeadband))
        {
          e.Set(m_FieldHandles.LowLowDeadband, LowLowDeadband.Value);
        }
      }
      if (LowLowLimit != null)
      {
        if (m_FieldHandles.LowLowLimit == 0)
        {
          m_FieldHandles.LowLowLimit = e.Manager.CreateFieldHandle("LowLowLimit");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.LowLowLimit))
        {
          e.Set(m_FieldHandles.LowLowLimit, LowLowLimit.Value);
        }
      }
      // Severities are published as their ushort value, in the same way as the limits.
      if (SeverityHigh != null)
      {
        if (m_FieldHandles.SeverityHigh == 0)
        {
          m_FieldHandles.SeverityHigh = e.Manager.CreateFieldHandle("SeverityHigh");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.SeverityHigh))
        {
          e.Set(m_FieldHandles.SeverityHigh, SeverityHigh.Value);
        }
      }
      if (SeverityHighHigh != null)
      {
        if (m_FieldHandles.SeverityHighHigh == 0)
        {
          m_FieldHandles.SeverityHighHigh = e.Manager.CreateFieldHandle("SeverityHighHigh");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.SeverityHighHigh))
        {
          e.Set(m_FieldHandles.SeverityHighHigh, SeverityHighHigh.Value);
        }
      }
      if (SeverityLow != null)
      {
        if (m_FieldHandles.SeverityLow == 0)
        {
          m_FieldHandles.SeverityLow = e.Manager.CreateFieldHandle("SeverityLow");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.SeverityLow))
        {
          e.Set(m_FieldHandles.SeverityLow, SeverityLow.Value);
        }
      }
      // This is the last block: a new property needs its own FieldHandle field, a copy step in the
      // constructor and a block like these.
      if (SeverityLowLow != null)
      {
        if (m_FieldHandles.SeverityLowLow == 0)
        {
          m_FieldHandles.SeverityLowLow = e.Manager.CreateFieldHandle("SeverityLowLow");
        }
        if (e.Manager.IsSubscribed(m_FieldHandles.SeverityLowLow))
        {
          e.Set(m_FieldHandles.SeverityLowLow, SeverityLowLow.Value);
        }
      }
    }
  }
}
