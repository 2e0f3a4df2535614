/*
 * Lets a user edit the requested parameters of a Subscription and send them to the server with
 * asynchronous create, modify and delete requests, then shows the current values read back from
 * it. ChangeSession and ChangeSubscription set the shared fields m_session and m_subscription and
 * call UpdateControls, which fills the read-only boxes and sets the buttons from ConnectionStatus.
 * Each click handler copies the inputs onto the subscription, starts a Begin call with that
 * subscription as the async state, and disables the buttons. The matching completion handler moves
 * itself onto the UI thread, calls the End method, shows any error in a dialog, and refreshes only
 * if that subscription is still the current one.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NormeTra.UaBase;
using NormeTra.UaClient;

#endregion

#pragma warning disable CS1591

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Displays the parameters for a Subscription.
    /// </summary>
    public class EditSubscriptionCtrl : System.Windows.Forms.UserControl, ISessionControl
    {
        #region Constructors

        /// <summary>
        /// Prepares the control for use.
        /// </summary>
        public EditSubscriptionCtrl()
        {
            // required by designer
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Changes the session.
        /// </summary>
        public void ChangeSession(Session session)
        {
            // Same session keeps the current subscription object, so repeated calls with one
            // session do not discard it.
            if (!Object.ReferenceEquals(session, m_session))
            {
                // The new session is stored even when it is null, so a later
                // ChangeSubscription(null) makes a fresh subscription only if a session is
                // present.
                m_session = session;

                if (m_session != null)
                {
                    // Each session change swaps in a fresh Subscription bound to the new session.
                    // Callbacks still pending for the old object are filtered out by the reference
                    // checks in the completion handlers.
                    m_subscription = new Subscription(m_session);
                }
                else
                {
                    // With no subscription, UpdateControls blanks every field, and each click
                    // handler returns at once without sending anything.
                    m_subscription = null;
                }

                // Runs only when the session actually changed, so passing the same session again
                // does not refresh the display.
                UpdateControls();
            }
        }

        /// <summary>
        /// The object the control currently edits: a caller's instance, a fresh uncreated one, or
        /// null until a session or subscription is supplied.
        /// </summary>
        public Subscription Subscription => m_subscription;

        /// <summary>
        /// Changes the subscription.
        /// </summary>
        public void ChangeSubscription(Subscription subscription)
        {
            // The session is taken from the subscription, so both fields always refer to the same
            // session afterwards.
            if (subscription != null)
            {
                m_session = subscription.Session;
                // No new object is made here, so the caller's instance is edited in place and
                // callbacks still pending for it pass the reference check and refresh the display.
                m_subscription = subscription;
            }
            else if (m_session != null)
            {
                // A null subscription with no session leaves both fields unchanged. With a
                // session, it starts over with a fresh Subscription.
                m_subscription = new Subscription(m_session);
            }

            // Unlike ChangeSession, this refreshes on every call, even when the same subscription
            // is passed again.
            UpdateControls();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Shows the values read from the subscription's Current properties, not the requested
        /// values typed into the up-down controls.
        /// </summary>
        private void UpdateControls()
        {
            // With no subscription, every field is cleared and all three buttons are disabled.
            if (m_subscription == null)
            {
                CurrentPublishingIntervalTB.Text = null;
                CurrentKeepAliveTimeTB.Text      = null;
                CurrentLifeTimeTB.Text           = null;
                CurrentMaxNotificationsTB.Text   = null;
                CurrentPriorityTB.Text           = null;
                CurrentPublishingEnabledCK.Checked = false;            
                
                CreateBTN.Enabled = false;
                ModifyBTN.Enabled = false;
                DeleteBTN.Enabled = false;
                return;
            }

            // The current-value text boxes are disabled in InitializeComponent, so their contents
            // change only through this method.
            CurrentPublishingIntervalTB.Text = m_subscription.CurrentPublishingInterval.ToString();
            CurrentKeepAliveTimeTB.Text      = m_subscription.CurrentMaxKeepAliveTime.ToString();
            CurrentLifeTimeTB.Text           = m_subscription.CurrentLifetime.ToString();
            CurrentMaxNotificationsTB.Text   = m_subscription.CurrentMaxNotificationsPerPublish.ToString();
            CurrentPriorityTB.Text           = m_subscription.CurrentPriority.ToString();
            CurrentPublishingEnabledCK.Checked = m_subscription.CurrentPublishingEnabled;

            // Create is offered only while the subscription does not exist on the server. Modify
            // and Delete are offered only once it does.
            CreateBTN.Enabled = (m_subscription.ConnectionStatus == SubscriptionConnectionStatus.NotCreated);
            // For example, a NotCreated subscription shows Create enabled with Modify and Delete
            // disabled, and any other status flips all three.
            ModifyBTN.Enabled = (m_subscription.ConnectionStatus != SubscriptionConnectionStatus.NotCreated);
            DeleteBTN.Enabled = (m_subscription.ConnectionStatus != SubscriptionConnectionStatus.NotCreated);
        }

        /// <summary>
        /// Disables all buttons until the completion callback calls UpdateControls, so a second
        /// request cannot start while one is pending.
        /// </summary>
        private void SetRequestInProgress()
        {
            CreateBTN.Enabled = false;
            ModifyBTN.Enabled = false;
            DeleteBTN.Enabled = false;
        }

        /// <summary>
        /// Sends a create request built from the values currently in the input controls.
        /// </summary>
        private void CreateBTN_Click(object sender, EventArgs e)
        {
            try
            {
                // Reached when no session has been supplied. Nothing is sent and no dialog is
                // shown.
                if (m_subscription == null)
                {
                    return;
                }

                // Values are copied onto the subscription only at click time. Editing the up-down
                // controls alone changes nothing.
                m_subscription.PublishingInterval = (double)PublishingIntervalUD.Value;
                // These three up-down controls have a Maximum of 10000000 and keep the default
                // Minimum of zero, so the values sent are never negative.
                m_subscription.MaxKeepAliveTime   = (double)KeepAliveTimeUD.Value;
                m_subscription.Lifetime           = (double)LifeTimeUD.Value;
                // A zero Minimum also means this uint cast never sees a negative value.
                m_subscription.MaxNotificationsPerPublish   = (uint)MaxNotificationsUD.Value;
                // PriorityUD is capped at 255, which equals byte.MaxValue, so this cast fits.
                // MaxNotificationsUD is capped at 100000, which fits in a uint.
                m_subscription.Priority           = (byte)PriorityUD.Value;
                // The check box starts checked, so publishing is requested as enabled unless the
                // user clears it.
                m_subscription.PublishingEnabled = PublishingEnabledCK.Checked;
                // The subscription is passed as the async state so the callback completes the same
                // object, even if m_subscription has since been replaced.
                m_subscription.BeginCreate(null, OnCreateComplete, m_subscription);

                // Runs only after BeginCreate returns. If it throws, the buttons keep their
                // previous state.
                SetRequestInProgress();
            }
            catch (Exception exception)
            {
                // Synchronous failures, such as one thrown by a property setter or BeginCreate,
                // are reported in a dialog titled with the control's Text. Failures of the request
                // itself surface later from EndCreate.
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// Can run twice for one request: first on the calling thread, then again on the UI thread
        /// through BeginInvoke.
        /// </summary>
        private void OnCreateComplete(IAsyncResult result)
        {
            // The callback may run on a non-UI thread. It is re-posted to the UI thread, and the
            // return stops this call from touching the controls.
            if (InvokeRequired)
            {
                // BeginInvoke does not block the calling thread. The same IAsyncResult is passed,
                // so the second call reads the same AsyncState.
                BeginInvoke(new AsyncCallback(OnCreateComplete), result);
                return;
            }

            // Taken from the async state and not from m_subscription, because the field may hold a
            // different object by now.
            Subscription subscription = (Subscription)result.AsyncState;

            try
            {
                // EndCreate rethrows any failure of the request, which is reported here.
                subscription.EndCreate(result);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
            finally
            {
                // Refreshes only if the control still shows the subscription that made the
                // request. A result for a replaced subscription must not overwrite the current
                // display.
                if (Object.ReferenceEquals(m_subscription, subscription))
                {
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as CreateBTN_Click, including the silent return when there is no
        /// subscription.
        /// </summary>
        private void ModifyBTN_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_subscription == null)
                {
                    return;
                }

                // Every value is re-read from the controls, so untouched controls resend whatever
                // they currently hold.
                m_subscription.PublishingInterval = (double)PublishingIntervalUD.Value;
                m_subscription.MaxKeepAliveTime   = (double)KeepAliveTimeUD.Value;
                m_subscription.Lifetime           = (double)LifeTimeUD.Value;
                m_subscription.MaxNotificationsPerPublish   = (uint)MaxNotificationsUD.Value;
                m_subscription.Priority           = (byte)PriorityUD.Value;
                m_subscription.PublishingEnabled = PublishingEnabledCK.Checked;
                // Same pattern as Create, but it sends the changed parameters for a subscription
                // that already exists.
                m_subscription.BeginModify(null, OnModifyComplete, m_subscription);

                SetRequestInProgress();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// Mirrors OnCreateComplete: it moves to the UI thread, ends the modify request, and
        /// refreshes only for the current subscription.
        /// </summary>
        private void OnModifyComplete(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new AsyncCallback(OnModifyComplete), result);
                return;
            }

            Subscription subscription = (Subscription)result.AsyncState;

            try
            {
                // Failures of the modify request are rethrown here and reported by the catch
                // below.
                subscription.EndModify(result);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
            finally
            {
                if (Object.ReferenceEquals(m_subscription, subscription))
                {
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Starts removing the subscription from the server. None of the input controls are read.
        /// </summary>
        private void DeleteBTN_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_subscription == null)
                {
                    return;
                }

                // Delete sends no parameters. The granted values shown afterwards come from
                // UpdateControls in the callback.
                m_subscription.BeginDelete(null, OnDeleteComplete, m_subscription);

                SetRequestInProgress();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// After a delete, the buttons depend on the ConnectionStatus the subscription then
        /// reports. Create is offered again only if that status is NotCreated.
        /// </summary>
        private void OnDeleteComplete(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new AsyncCallback(OnDeleteComplete), result);
                return;
            }

            Subscription subscription = (Subscription)result.AsyncState;

            try
            {
                subscription.EndDelete(result);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
            finally
            {
                if (Object.ReferenceEquals(m_subscription, subscription))
                {
                    UpdateControls();
                }
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. This control does not dispose
            // m_session or m_subscription.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Called on both paths so the base UserControl releases its own resources and child
            // controls.
            base.Dispose(disposing);
        }

        #region Windows Form Designer Members

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SubscriptionPN = new TableLayoutPanel();
            PriorityLB = new Label();
            MaxNotificationsLB = new Label();
            LifeTimeLB = new Label();
            CurrentKeepAliveTimeTB = new TextBox();
            KeepAliveTimeLB = new Label();
            PublishingIntervalLB = new Label();
            CurrentPublishingIntervalTB = new TextBox();
            KeepAliveTimeUD = new NumericUpDown();
            PublishingIntervalUD = new NumericUpDown();
            LifeTimeUD = new NumericUpDown();
            CurrentLifeTimeTB = new TextBox();
            MaxNotificationsUD = new NumericUpDown();
            CurrentMaxNotificationsTB = new TextBox();
            PriorityUD = new NumericUpDown();
            CurrentPriorityTB = new TextBox();
            PubishingEnabledLB = new Label();
            PublishingEnabledCK = new CheckBox();
            CurrentPublishingEnabledCK = new CheckBox();
            ModifyBTN = new Button();
            CreateBTN = new Button();
            DeleteBTN = new Button();
            SubscriptionPN.SuspendLayout();
            SuspendLayout();
            // 
            // SubscriptionPN
            // 
            SubscriptionPN.ColumnCount = 4;
            SubscriptionPN.ColumnStyles.Add(new ColumnStyle());
            SubscriptionPN.ColumnStyles.Add(new ColumnStyle());
            SubscriptionPN.ColumnStyles.Add(new ColumnStyle());
            SubscriptionPN.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 51F));
            SubscriptionPN.Controls.Add(PriorityLB, 0, 4);
            SubscriptionPN.Controls.Add(MaxNotificationsLB, 0, 3);
            SubscriptionPN.Controls.Add(LifeTimeLB, 0, 2);
            SubscriptionPN.Controls.Add(CurrentKeepAliveTimeTB, 2, 1);
            SubscriptionPN.Controls.Add(KeepAliveTimeLB, 0, 1);
            SubscriptionPN.Controls.Add(PublishingIntervalLB, 0, 0);
            SubscriptionPN.Controls.Add(CurrentPublishingIntervalTB, 2, 0);
            SubscriptionPN.Controls.Add(KeepAliveTimeUD, 1, 1);
            SubscriptionPN.Controls.Add(PublishingIntervalUD, 1, 0);
            SubscriptionPN.Controls.Add(LifeTimeUD, 1, 2);
            SubscriptionPN.Controls.Add(CurrentLifeTimeTB, 2, 2);
            SubscriptionPN.Controls.Add(MaxNotificationsUD, 1, 3);
            SubscriptionPN.Controls.Add(CurrentMaxNotificationsTB, 2, 3);
            SubscriptionPN.Controls.Add(PriorityUD, 1, 4);
            SubscriptionPN.Controls.Add(CurrentPriorityTB, 2, 4);
            SubscriptionPN.Controls.Add(PubishingEnabledLB, 0, 5);
            SubscriptionPN.Controls.Add(PublishingEnabledCK, 1, 5);
            SubscriptionPN.Controls.Add(CurrentPublishingEnabledCK, 2, 5);
            SubscriptionPN.Controls.Add(ModifyBTN, 1, 6);
            SubscriptionPN.Controls.Add(CreateBTN, 0, 6);
            SubscriptionPN.Controls.Add(DeleteBTN, 2, 6);
            SubscriptionPN.Dock = DockStyle.Fill;
            SubscriptionPN.Location = new Point(0, 0);
            SubscriptionPN.MaximumSize = new Size(318, 184);
            SubscriptionPN.MinimumSize = new Size(318, 184);
            SubscriptionPN.Name = "SubscriptionPN";
            SubscriptionPN.RowCount = 7;
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle());
            SubscriptionPN.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            SubscriptionPN.Size = new Size(318, 184);
            SubscriptionPN.TabIndex = 1;
            // 
            // PriorityLB
            // 
            PriorityLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            PriorityLB.AutoSize = true;
            PriorityLB.Location = new Point(3, 104);
            PriorityLB.Name = "PriorityLB";
            PriorityLB.Size = new Size(38, 26);
            PriorityLB.TabIndex = 13;
            PriorityLB.Text = "Priority";
            PriorityLB.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // MaxNotificationsLB
            // 
            MaxNotificationsLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            MaxNotificationsLB.AutoSize = true;
            MaxNotificationsLB.Location = new Point(3, 78);
            MaxNotificationsLB.Name = "MaxNotificationsLB";
            MaxNotificationsLB.Size = new Size(88, 26);
            MaxNotificationsLB.TabIndex = 10;
            MaxNotificationsLB.Text = "Max Notifications";
            MaxNotificationsLB.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LifeTimeLB
            // 
            LifeTimeLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            LifeTimeLB.AutoSize = true;
            LifeTimeLB.Location = new Point(3, 52);
            LifeTimeLB.Name = "LifeTimeLB";
            LifeTimeLB.Size = new Size(50, 26);
            LifeTimeLB.TabIndex = 7;
            LifeTimeLB.Text = "Life Time";
            LifeTimeLB.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CurrentKeepAliveTimeTB
            // 
            CurrentKeepAliveTimeTB.Enabled = false;
            CurrentKeepAliveTimeTB.Location = new Point(215, 29);
            CurrentKeepAliveTimeTB.Name = "CurrentKeepAliveTimeTB";
            CurrentKeepAliveTimeTB.Size = new Size(100, 20);
            CurrentKeepAliveTimeTB.TabIndex = 6;
            // 
            // KeepAliveTimeLB
            // 
            KeepAliveTimeLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            KeepAliveTimeLB.AutoSize = true;
            KeepAliveTimeLB.Location = new Point(3, 26);
            KeepAliveTimeLB.Name = "KeepAliveTimeLB";
            KeepAliveTimeLB.Size = new Size(84, 26);
            KeepAliveTimeLB.TabIndex = 5;
            KeepAliveTimeLB.Text = "Keep Alive Time";
            KeepAliveTimeLB.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // PublishingIntervalLB
            // 
            PublishingIntervalLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            PublishingIntervalLB.AutoSize = true;
            PublishingIntervalLB.Location = new Point(3, 0);
            PublishingIntervalLB.Name = "PublishingIntervalLB";
            PublishingIntervalLB.Size = new Size(93, 26);
            PublishingIntervalLB.TabIndex = 0;
            PublishingIntervalLB.Text = "Publishing Interval";
            PublishingIntervalLB.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CurrentPublishingIntervalTB
            // 
            CurrentPublishingIntervalTB.Enabled = false;
            CurrentPublishingIntervalTB.Location = new Point(215, 3);
            CurrentPublishingIntervalTB.Name = "CurrentPublishingIntervalTB";
            CurrentPublishingIntervalTB.Size = new Size(100, 20);
            CurrentPublishingIntervalTB.TabIndex = 2;
            // 
            // KeepAliveTimeUD
            // 
            KeepAliveTimeUD.Location = new Point(109, 29);
            KeepAliveTimeUD.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            KeepAliveTimeUD.Name = "KeepAliveTimeUD";
            KeepAliveTimeUD.Size = new Size(100, 20);
            KeepAliveTimeUD.TabIndex = 3;
            KeepAliveTimeUD.Value = new decimal(new int[] { 5000, 0, 0, 0 });
            // 
            // PublishingIntervalUD
            // 
            PublishingIntervalUD.Location = new Point(109, 3);
            PublishingIntervalUD.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            PublishingIntervalUD.Name = "PublishingIntervalUD";
            PublishingIntervalUD.Size = new Size(100, 20);
            PublishingIntervalUD.TabIndex = 4;
            // 
            // LifeTimeUD
            // 
            LifeTimeUD.Location = new Point(109, 55);
            LifeTimeUD.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            LifeTimeUD.Name = "LifeTimeUD";
            LifeTimeUD.Size = new Size(100, 20);
            LifeTimeUD.TabIndex = 8;
            LifeTimeUD.Value = new decimal(new int[] { 600000, 0, 0, 0 });
            // 
            // CurrentLifeTimeTB
            // 
            CurrentLifeTimeTB.Enabled = false;
            CurrentLifeTimeTB.Location = new Point(215, 55);
            CurrentLifeTimeTB.Name = "CurrentLifeTimeTB";
            CurrentLifeTimeTB.Size = new Size(100, 20);
            CurrentLifeTimeTB.TabIndex = 9;
            // 
            // MaxNotificationsUD
            // 
            MaxNotificationsUD.Location = new Point(109, 81);
            MaxNotificationsUD.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            MaxNotificationsUD.Name = "MaxNotificationsUD";
            MaxNotificationsUD.Size = new Size(100, 20);
            MaxNotificationsUD.TabIndex = 11;
            // 
            // CurrentMaxNotificationsTB
            // 
            CurrentMaxNotificationsTB.Enabled = false;
            CurrentMaxNotificationsTB.Location = new Point(215, 81);
            CurrentMaxNotificationsTB.Name = "CurrentMaxNotificationsTB";
            CurrentMaxNotificationsTB.Size = new Size(100, 20);
            CurrentMaxNotificationsTB.TabIndex = 12;
            // 
            // PriorityUD
            // 
            PriorityUD.Location = new Point(109, 107);
            PriorityUD.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            PriorityUD.Name = "PriorityUD";
            PriorityUD.Size = new Size(100, 20);
            PriorityUD.TabIndex = 14;
            // 
            // CurrentPriorityTB
            // 
            CurrentPriorityTB.Enabled = false;
            CurrentPriorityTB.Location = new Point(215, 107);
            CurrentPriorityTB.Name = "CurrentPriorityTB";
            CurrentPriorityTB.Size = new Size(100, 20);
            CurrentPriorityTB.TabIndex = 15;
            // 
            // PubishingEnabledLB
            // 
            PubishingEnabledLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            PubishingEnabledLB.AutoSize = true;
            PubishingEnabledLB.Location = new Point(3, 130);
            PubishingEnabledLB.Name = "PubishingEnabledLB";
            PubishingEnabledLB.Size = new Size(95, 26);
            PubishingEnabledLB.TabIndex = 16;
            PubishingEnabledLB.Text = "Pubishing Enabled";
            PubishingEnabledLB.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // PublishingEnabledCK
            // 
            PublishingEnabledCK.AutoSize = true;
            PublishingEnabledCK.Checked = true;
            PublishingEnabledCK.CheckState = CheckState.Checked;
            PublishingEnabledCK.Location = new Point(109, 136);
            PublishingEnabledCK.Margin = new Padding(3, 6, 3, 6);
            PublishingEnabledCK.Name = "PublishingEnabledCK";
            PublishingEnabledCK.Size = new Size(15, 14);
            PublishingEnabledCK.TabIndex = 17;
            PublishingEnabledCK.UseVisualStyleBackColor = true;
            // 
            // CurrentPublishingEnabledCK
            // 
            CurrentPublishingEnabledCK.AutoSize = true;
            CurrentPublishingEnabledCK.Enabled = false;
            CurrentPublishingEnabledCK.Location = new Point(215, 136);
            CurrentPublishingEnabledCK.Margin = new Padding(3, 6, 3, 6);
            CurrentPublishingEnabledCK.Name = "CurrentPublishingEnabledCK";
            CurrentPublishingEnabledCK.Size = new Size(15, 14);
            CurrentPublishingEnabledCK.TabIndex = 18;
            CurrentPublishingEnabledCK.UseVisualStyleBackColor = true;
            // 
            // ModifyBTN
            // 
            ModifyBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ModifyBTN.Enabled = false;
            ModifyBTN.Location = new Point(109, 159);
            ModifyBTN.Name = "ModifyBTN";
            ModifyBTN.Size = new Size(100, 23);
            ModifyBTN.TabIndex = 19;
            ModifyBTN.Text = "Modify";
            ModifyBTN.UseVisualStyleBackColor = true;
            ModifyBTN.Click += ModifyBTN_Click;
            // 
            // CreateBTN
            // 
            CreateBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            CreateBTN.Location = new Point(3, 159);
            CreateBTN.Name = "CreateBTN";
            CreateBTN.Size = new Size(100, 23);
            CreateBTN.TabIndex = 20;
            CreateBTN.Text = "Create";
            CreateBTN.UseVisualStyleBackColor = true;
            CreateBTN.Click += CreateBTN_Click;
            // 
            // DeleteBTN
            // 
            DeleteBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            DeleteBTN.Enabled = false;
            DeleteBTN.Location = new Point(215, 159);
            DeleteBTN.Name = "DeleteBTN";
            DeleteBTN.Size = new Size(100, 23);
            DeleteBTN.TabIndex = 21;
            DeleteBTN.Text = "Delete";
            DeleteBTN.UseVisualStyleBackColor = true;
            DeleteBTN.Click += DeleteBTN_Click;
            // 
            // EditSubscriptionCtrl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(SubscriptionPN);
            Name = "EditSubscriptionCtrl";
            Size = new Size(318, 184);
            SubscriptionPN.ResumeLayout(false);
            SubscriptionPN.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// InitializeComponent never assigns it, so Dispose finds it null and skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null; // Required designer variable.
        /// <summary>
        /// Used only to build fresh Subscription objects. When a subscription is supplied, it is
        /// overwritten with that subscription's Session.
        /// </summary>
        private Session m_session; 
        /// <summary>
        /// The completion handlers compare against this field by reference to decide whether to
        /// refresh.
        /// </summary>
        private Subscription m_subscription;
        private TableLayoutPanel SubscriptionPN;
        private Label PriorityLB;
        private Label MaxNotificationsLB;
        private Label LifeTimeLB;
        private TextBox CurrentKeepAliveTimeTB;
        private Label KeepAliveTimeLB;
        private Label PublishingIntervalLB;
        private TextBox CurrentPublishingIntervalTB;
        /// <summary>
        /// Requested-value inputs, read only at click time. Keep alive starts at 5000 and lifetime
        /// at 600000, and the other inputs start at zero.
        /// </summary>
        private NumericUpDown KeepAliveTimeUD;
        private NumericUpDown PublishingIntervalUD;
        private NumericUpDown LifeTimeUD;
        private TextBox CurrentLifeTimeTB;
        private NumericUpDown MaxNotificationsUD;
        private TextBox CurrentMaxNotificationsTB;
        private NumericUpDown PriorityUD;
        private TextBox CurrentPriorityTB;
        private Label PubishingEnabledLB;
        private CheckBox PublishingEnabledCK;
        /// <summary>
        /// Disabled display of the current publishing state, set only by UpdateControls.
        /// </summary>
        private CheckBox CurrentPublishingEnabledCK;
        private Button ModifyBTN;
        private Button CreateBTN;
        /// <summary>
        /// Only Create starts enabled. UpdateControls later sets all three buttons from the
        /// connection status.
        /// </summary>
        private Button DeleteBTN;
        #endregion
    }
}
