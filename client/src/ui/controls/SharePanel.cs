/*
 * Panel that lets the user pick one of the owner's networks and view and open its sharing settings
 * for files, game server and private network. Becoming visible rebuilds the combo box from
 * Owner.Networks, and a selection change calls UpdateView. UpdateView clears the three read-only
 * check boxes, sets which Permissions buttons are enabled through VerifyShareType, then ticks the
 * boxes from the network's ShareTypes. A Permissions button maps its own name to a TypeOfShare and
 * opens the matching SCManager dialog for the selected network. The handlers read Owner.Networks,
 * so they need the MainPanel constructor.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using DataModelBase.BaseCollection;
using DataModelBase.Beans;
using utils.helpers;
using LeafShareContainer;

namespace client.ui.controls
{
	/// <summary>
	/// Панель управления производством доступа
	/// </summary>
	public class SharePanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Владелец панели
		/// </summary>
		private MainPanel Owner = null;

		private System.Windows.Forms.GroupBox grpNetwork;

		private System.Windows.Forms.Button btnFiles;
		private System.Windows.Forms.Button btnWMedia;
		private System.Windows.Forms.Button btnGame;

		private System.Windows.Forms.CheckBox chGame;
		private System.Windows.Forms.CheckBox chWMedia;
		private System.Windows.Forms.CheckBox chbFiles;

		private System.Windows.Forms.Label lbWMedia;
		private System.Windows.Forms.Label lbGame;
		private System.Windows.Forms.Label lbFiles;

		private System.Windows.Forms.PictureBox pctFiles;
		private System.Windows.Forms.PictureBox ptcWMedia;
		private System.Windows.Forms.PictureBox pctGame;

		private System.Windows.Forms.ComboBox cmbNetwork;
		private vbAccelerator.Components.Controls.acclExplorerBar barCollection;


		/// <summary> 
		/// Обязательная переменная конструктора.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SharePanel()
		{
			InitializeComponent();

			LoadResources();
		}

		public SharePanel(MainPanel mainPanel)
		{
			this.Owner = mainPanel;

			InitializeComponent();

			LoadResources();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Обязательный метод для поддержки конструктора - не изменяйте 
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.barCollection = new vbAccelerator.Components.Controls.acclExplorerBar();
			this.grpNetwork = new System.Windows.Forms.GroupBox();
			this.cmbNetwork = new System.Windows.Forms.ComboBox();
			this.btnFiles = new System.Windows.Forms.Button();
			this.chbFiles = new System.Windows.Forms.CheckBox();
			this.pctFiles = new System.Windows.Forms.PictureBox();
			this.lbFiles = new System.Windows.Forms.Label();
			this.lbGame = new System.Windows.Forms.Label();
			this.pctGame = new System.Windows.Forms.PictureBox();
			this.chGame = new System.Windows.Forms.CheckBox();
			this.btnGame = new System.Windows.Forms.Button();
			this.btnWMedia = new System.Windows.Forms.Button();
			this.chWMedia = new System.Windows.Forms.CheckBox();
			this.lbWMedia = new System.Windows.Forms.Label();
			this.ptcWMedia = new System.Windows.Forms.PictureBox();
			this.grpNetwork.SuspendLayout();
			this.SuspendLayout();
			// 
			// barCollection
			// 
			this.barCollection.AnimateStateChanges = true;
			this.barCollection.Dock = System.Windows.Forms.DockStyle.Fill;
			this.barCollection.DrawingStyle = vbAccelerator.Components.Controls.ExplorerBarDrawingStyle.Office2003;
			this.barCollection.ImageList = null;
			this.barCollection.Location = new System.Drawing.Point(0, 0);
			this.barCollection.Mode = vbAccelerator.Components.Controls.ExplorerBarMode.NotifyScroll;
			this.barCollection.Name = "barCollection";
			this.barCollection.Redraw = true;
			this.barCollection.ShowFocusRect = true;
			this.barCollection.Size = new System.Drawing.Size(284, 360);
			this.barCollection.TabIndex = 0;
			this.barCollection.TitleImageList = null;
			this.barCollection.ToolTip = null;
			this.barCollection.BackColorEnd = System.Drawing.SystemColors.ControlLight;
			this.barCollection.BackColorStart = System.Drawing.SystemColors.Control;
			this.barCollection.Controls.Add(this.cmbNetwork);
			this.barCollection.Controls.Add(this.grpNetwork);
			this.grpNetwork.Controls.Add(this.pctFiles);
			this.grpNetwork.Controls.Add(this.pctGame);
			this.grpNetwork.Controls.Add(this.ptcWMedia);
			this.grpNetwork.Controls.Add(this.lbFiles);
			this.grpNetwork.Controls.Add(this.lbGame);
			this.grpNetwork.Controls.Add(this.lbWMedia);
			this.grpNetwork.Controls.Add(this.btnFiles);
			this.grpNetwork.Controls.Add(this.btnGame);
			this.grpNetwork.Controls.Add(this.btnWMedia);
			this.grpNetwork.BackColor = System.Drawing.SystemColors.Control;
			this.grpNetwork.ForeColor = System.Drawing.SystemColors.ControlText;
			this.grpNetwork.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpNetwork.Location = new System.Drawing.Point(15, 10);
			this.grpNetwork.Name = "grpNetwork";
			this.grpNetwork.Size = new System.Drawing.Size(255, 180);
			this.grpNetwork.TabIndex = 2;
			this.grpNetwork.TabStop = false;
			this.grpNetwork.Text = "Select Network :  ";
			this.grpNetwork.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// 
			// cmbNetwork
			// 
			this.cmbNetwork.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbNetwork.Location = new System.Drawing.Point(107, 8);
			this.cmbNetwork.Name = "cmbNetwork";
			this.cmbNetwork.Size = new System.Drawing.Size(180, 21);
			this.cmbNetwork.TabIndex = 5;
			this.cmbNetwork.SelectedValueChanged += new System.EventHandler(this.cmbNetwork_SelectedValueChanged);
			// 
			// btnFiles
			// 
			this.btnFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFiles.Location = new System.Drawing.Point(195, 35);
			this.btnFiles.Name = "btnFiles";
			this.btnFiles.Size = new System.Drawing.Size(70, 20);
			this.btnFiles.TabIndex = 7;
			this.btnFiles.Text = "Permissions";
			this.btnFiles.Click += new System.EventHandler(this.btn_Click);
			// 
			// btnGame
			// 
			this.btnGame.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGame.Location = new System.Drawing.Point(195, 85);
			this.btnGame.Name = "btnGame";
			this.btnGame.Size = new System.Drawing.Size(70, 20);
			this.btnGame.TabIndex = 11;
			this.btnGame.Text = "Permissions";
			this.btnGame.Click += new System.EventHandler(this.btn_Click);
			// 
			// btnWMedia
			// 
			this.btnWMedia.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnWMedia.Location = new System.Drawing.Point(195, 135);
			this.btnWMedia.Name = "btnWMedia";
			this.btnWMedia.Size = new System.Drawing.Size(70, 20);
			this.btnWMedia.TabIndex = 15;
			this.btnWMedia.Text = "Permissions";
			this.btnWMedia.Click += new System.EventHandler(this.btn_Click);
			// 
			// pctFiles
			// 
			this.pctFiles.BackColor = System.Drawing.Color.Transparent;
			this.pctFiles.Location = new System.Drawing.Point(15, 30);
			this.pctFiles.Name = "pctFiles";
			this.pctFiles.Size = new System.Drawing.Size(32, 32);
			this.pctFiles.TabIndex = 5;
			this.pctFiles.TabStop = false;
			this.pctFiles.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pctGame
			// 
			this.pctGame.BackColor = System.Drawing.Color.Transparent;
			this.pctGame.Location = new System.Drawing.Point(15, 80);
			this.pctGame.Name = "pctGame";
			this.pctGame.Size = new System.Drawing.Size(32, 32);
			this.pctGame.TabIndex = 9;
			this.pctGame.TabStop = false;
			this.pctGame.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// ptcWMedia
			// 
			this.ptcWMedia.BackColor = System.Drawing.Color.Transparent;
			this.ptcWMedia.Location = new System.Drawing.Point(15, 130);
			this.ptcWMedia.Name = "ptcWMedia";
			this.ptcWMedia.Size = new System.Drawing.Size(32, 32);
			this.ptcWMedia.TabIndex = 13;
			this.ptcWMedia.TabStop = false;
			this.ptcWMedia.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// chbFiles
			// 
			this.chbFiles.BackColor = System.Drawing.SystemColors.Control;
			this.chbFiles.Location = new System.Drawing.Point(215, 38);
			this.chbFiles.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chbFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbFiles.Name = "chbFiles";
			this.chbFiles.Size = new System.Drawing.Size(62, 16);
			this.chbFiles.TabIndex = 6;
			this.chbFiles.Text = "Activate";
			this.chbFiles.AutoCheck = false;
			// 
			// chGame
			// 
			this.chGame.BackColor = System.Drawing.SystemColors.Control;
			this.chGame.Location = new System.Drawing.Point(215, 88);
			this.chGame.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chGame.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chGame.Name = "chGame";
			this.chGame.Size = new System.Drawing.Size(62, 16);
			this.chGame.TabIndex = 10;
			this.chGame.Text = "Activate";
			this.chGame.AutoCheck = false;
			// 
			// chWMedia
			// 
			this.chWMedia.AutoCheck = false;
			this.chWMedia.BackColor = System.Drawing.SystemColors.Control;
			this.chWMedia.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chWMedia.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chWMedia.Location = new System.Drawing.Point(215, 138);
			this.chWMedia.Name = "chWMedia";
			this.chWMedia.Size = new System.Drawing.Size(62, 16);
			this.chWMedia.TabIndex = 14;
			this.chWMedia.Text = "Activate";
			// 
			// lbFiles
			// 
			this.lbFiles.FlatStyle = FlatStyle.Standard;
			this.lbFiles.BackColor = System.Drawing.Color.Transparent;
			this.lbFiles.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lbFiles.Location = new System.Drawing.Point(55, 38);
			this.lbFiles.Name = "lbFiles";
			this.lbFiles.Size = new System.Drawing.Size(56, 15);
			this.lbFiles.TabIndex = 4;
			this.lbFiles.Text = "Files";
			this.lbFiles.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lbGame
			// 
			this.lbGame.FlatStyle = FlatStyle.Standard;
			this.lbGame.BackColor = System.Drawing.Color.Transparent;
			this.lbGame.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lbGame.Location = new System.Drawing.Point(55, 88);
			this.lbGame.Name = "lbGame";
			this.lbGame.Size = new System.Drawing.Size(72, 15);
			this.lbGame.TabIndex = 8;
			this.lbGame.Text = "Game server";
			this.lbGame.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// lbWMedia
			// 
			this.lbWMedia.FlatStyle = FlatStyle.Standard;
			this.lbWMedia.BackColor = System.Drawing.Color.Transparent;
			this.lbWMedia.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lbWMedia.Location = new System.Drawing.Point(55, 138);
			this.lbWMedia.Name = "lbWMedia";
			this.lbWMedia.Size = new System.Drawing.Size(85, 15);
			this.lbWMedia.TabIndex = 12;
			this.lbWMedia.Text = "Private Network";
			this.lbWMedia.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// SharePanel
			this.Controls.Add(this.barCollection);
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "SharePanel";
			this.Size = new System.Drawing.Size(344, 459);
			this.TabIndex = 0;
			this.VisibleChanged += new System.EventHandler(this.SharePanel_VisibleChanged);
			this.ResumeLayout(false);
			this.grpNetwork.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void cmbNetwork_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// UpdateView receives SelectedValue, which is the network's NetID string because
			// ValueMember is "Value".
			if (cmbNetwork.SelectedItem != null && !cmbNetwork.SelectedItem.Equals(string.Empty))
			{
				this.UpdateView(cmbNetwork.SelectedValue);
			}
		}

		private void btn_Click(object sender, System.EventArgs e)
		{
			// определяем тип шар для обработки
			Button btnX = (Button)sender;
            // Stays None for an unknown button name, and then no dialog opens.
            TypeOfShare type = TypeOfShare.None;

			if (btnX.Name.Equals("btnGame"))
			{
                type = TypeOfShare.Game;
			}

			if (btnX.Name.Equals("btnWMedia"))
			{
                type = TypeOfShare.Video;
			}

			if (btnX.Name.Equals("btnFiles"))
			{
                type = TypeOfShare.File;
			}

			// With no selection nothing opens, and the share type found above is dropped.
			if (this.cmbNetwork.SelectedValue == null) return;
			
			// The lookup is by id string; -1 means that id is not in Owner.Networks, and then no
			// dialog opens.
			int index = this.Owner.Networks.IndexOf(this.cmbNetwork.SelectedValue.ToString());

			if (index != -1)
			{
				INetwork network = this.Owner.Networks[index];

                if (type == TypeOfShare.File)
				{
					// Only the file dialog receives the network by ref and also gets the whole
					// network collection.
					LeafShareContainer.SCManager.FShareListDlg(Owner.Owner, ref network, this.Owner.Networks);
				}

                if (type == TypeOfShare.Game)
				{
					LeafShareContainer.SCManager.XBoxDlg(Owner.Owner, network);
				}

                if (type == TypeOfShare.Video)
				{
					LeafShareContainer.SCManager.VPNDlg(Owner.Owner, network);
				}
			}
		}

		private void SharePanel_VisibleChanged(object sender, System.EventArgs e)
		{
			this.UpdateComboBox();

			// A null selection means the list is empty, so UpdateView(null) clears the boxes and
			// disables every button. When an item is selected, the selection change made by
			// binding has already refreshed the view through cmbNetwork_SelectedValueChanged.
			if (this.cmbNetwork.SelectedItem == null)
			{
				this.UpdateView(this.cmbNetwork.SelectedValue);
			}
		}

		/// <summary>
		/// A null id disables all three buttons. A non-string id changes nothing. For a string id,
		/// the files and private-network buttons follow SCManager's availability check for their
		/// share type, and the game button needs the same check plus ownership. All three are
		/// disabled if the id matches no network or VerifyContactOfNetwork fails.
		/// </summary>
		private void VerifyShareType(object netId)
		{
			// если данные не будут получены то происходит дисаблинг
			if (netId == null)
			{
				EnablePanel(false, false, false);
				return;
			}

			if (netId != null && netId is string)
			{
				// проверяем доступность шар в программе
                bool xFile = LeafShareContainer.SCManager.VerifyShareType(TypeOfShare.File.GetHashCode());
                bool xGame = LeafShareContainer.SCManager.VerifyShareType(TypeOfShare.Game.GetHashCode());
                bool xMedia = LeafShareContainer.SCManager.VerifyShareType(TypeOfShare.Video.GetHashCode());

				// получем сеть и проверяем являемся ли мы создателем группы
				INetwork network = this.Owner.Networks.GetObjectById((string)netId);

				if (network != null)
				{
                    // Only the user whose name equals NetworkOwner, the creator, may manage
                    // game-server sharing.
                    if (network.NetworkOwner != ConfigurationManager.UserSettings.Name)
					{
						xGame = false;
					}

					if (VerifyContactOfNetwork(network))
					{
						this.EnablePanel(xFile, xGame, xMedia);
					}
					else
					{
						this.EnablePanel(false, false, false);
					}
				}
				else
				{
					this.EnablePanel(false, false, false);
				}
			}
		}

		/// <summary>
		/// Fails if any sync contact has the DefMember id, or if every contact is offline or still
		/// invited. Example: with three contacts, two offline and one invited, cInvited is 3, which
		/// equals Count, so it returns false. If one of them is online and accepted, it returns
		/// true. An empty list gives 0 == 0 and also returns false.
		/// </summary>
		private bool VerifyContactOfNetwork(INetwork network)
		{
			int cInvited = 0;

			foreach (IContact contact in network.SyncContacts)
			{
				if (contact.UserID == DEFAULTID.DefMember)
				{
					return false;
				}

				// A contact that is both offline and invited is counted once, because of the ||.
				if (contact.Status == (int)NETSTATUS.OFFLINE || contact.InviteStatus == (int)CONTSTATUS.INVITE)
				{
					cInvited++;
				}
			}
			
			if (cInvited == network.SyncContacts.Count)
			{
				return false;
			}

			return true;
		}

		private void EnablePanel(bool enableFP, bool enableGP, bool enableWMP)
		{
			this.btnFiles.Enabled = enableFP;
			this.btnGame.Enabled = enableGP;
			this.btnWMedia.Enabled = enableWMP;
		}

		/// <summary>
		/// The boxes are reset first, so a share type with no entry in ShareTypes shows unchecked.
		/// With AutoCheck false, the user cannot toggle them, and only this method sets them. If
		/// several entries share a type, the last one wins.
		/// </summary>
		private void UpdateView(object netID)
		{
			// установить шторы в исходное состояние false

			this.chbFiles.Checked = false;
			this.chGame.Checked = false;
			this.chWMedia.Checked = false;

			VerifyShareType(netID);

			// перечитываем данные из текущей сети
			// и в соотвествии с ними отрисовываем
			foreach (INetwork network in this.Owner.Networks)
			{
				if (network.NetID == (string)netID)
				{
					foreach (ShareType type in network.ShareTypes)
					{
						if (type.TypeOfShare.Equals(TypeOfShare.File))
						{
							this.chbFiles.Checked = type.IsPermissions;
						}

						if (type.TypeOfShare.Equals(TypeOfShare.Game))
						{
							this.chGame.Checked = type.IsPermissions;
						}

						if (type.TypeOfShare.Equals(TypeOfShare.Video))
						{
							this.chWMedia.Checked = type.IsPermissions;
						}
					}
				}
			}	
		}

		/// <summary>
		/// Загружает список сетей для комбинированного списка
		/// </summary>
		private void UpdateComboBox()
		{
			// There is one item per network, showing FullNetworkName with NetID as its value.
			ArrayList net = new ArrayList();
			foreach (INetwork network in this.Owner.Networks)
			{
				net.Add(new utils.controls.Helpers.ComboBoxMember(network.FullNetworkName, network.NetID));
			}

			if (net.Count > 0)
			{
				// DisplayMember and ValueMember are set before DataSource, so the selection that
				// binding makes already carries the string id (Mono raises no second change when
				// ValueMember follows); ComboBoxMember exposes Name and Value.
				this.cmbNetwork.DisplayMember = "Name";
				this.cmbNetwork.ValueMember = "Value";
				this.cmbNetwork.DataSource = net;
			}

			if (net.Count == 0)
			{
				// Clearing DataSource leaves SelectedItem null, which the VisibleChanged handler
				// turns into a fully disabled panel.
				this.cmbNetwork.DataSource = null;
				this.cmbNetwork.DisplayMember = string.Empty;
				this.cmbNetwork.ValueMember = string.Empty;
			}
		}

		private void LoadResources()
		{
			ArrayList icons = ConfigurationManager.GetArrayImage("SHAREPANEL_ICONS");

			// At least three images are needed, in the order files, game, private network. With
			// fewer, all three pictures stay empty.
			if (icons.Count > 2)
			{
				this.pctFiles.Image = (System.Drawing.Bitmap)icons[0];
				this.pctGame.Image= (System.Drawing.Bitmap)icons[1];
				this.ptcWMedia.Image = (System.Drawing.Bitmap)icons[2];
			}
		}
	}	
}
