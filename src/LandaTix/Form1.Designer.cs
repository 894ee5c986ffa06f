namespace LandaTix
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
        {
            this.btnLogin = new System.Windows.Forms.Button();
            this.btnInit = new System.Windows.Forms.Button();
            this.btnSyncCheck = new System.Windows.Forms.Button();
            this.btnLogout = new System.Windows.Forms.Button();
            this.btnSyncInit = new System.Windows.Forms.Button();
            this.btnUploadImage = new System.Windows.Forms.Button();
            this.btnUploadVideo = new System.Windows.Forms.Button();
            this.btnUploadVoice = new System.Windows.Forms.Button();
            this.btnUploadFile = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(29, 98);
            this.btnLogin.Margin = new System.Windows.Forms.Padding(2);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(88, 41);
            this.btnLogin.TabIndex = 0;
            this.btnLogin.Text = "登录";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnInit
            // 
            this.btnInit.Enabled = false;
            this.btnInit.Location = new System.Drawing.Point(130, 62);
            this.btnInit.Margin = new System.Windows.Forms.Padding(2);
            this.btnInit.Name = "btnInit";
            this.btnInit.Size = new System.Drawing.Size(213, 39);
            this.btnInit.TabIndex = 1;
            this.btnInit.Text = "Init Session";
            this.btnInit.UseVisualStyleBackColor = true;
            this.btnInit.Click += new System.EventHandler(this.btnInit_Click);
            // 
            // btnSyncCheck
            // 
            this.btnSyncCheck.Enabled = false;
            this.btnSyncCheck.Location = new System.Drawing.Point(104, 183);
            this.btnSyncCheck.Margin = new System.Windows.Forms.Padding(2);
            this.btnSyncCheck.Name = "btnSyncCheck";
            this.btnSyncCheck.Size = new System.Drawing.Size(117, 44);
            this.btnSyncCheck.TabIndex = 2;
            this.btnSyncCheck.Text = "Poll：消息轮询";
            this.btnSyncCheck.UseVisualStyleBackColor = true;
            this.btnSyncCheck.Click += new System.EventHandler(this.btnPoll_Click);
            // 
            // btnLogout
            // 
            this.btnLogout.Enabled = false;
            this.btnLogout.Location = new System.Drawing.Point(29, 253);
            this.btnLogout.Margin = new System.Windows.Forms.Padding(2);
            this.btnLogout.Name = "btnLogout";
            this.btnLogout.Size = new System.Drawing.Size(142, 106);
            this.btnLogout.TabIndex = 3;
            this.btnLogout.Text = "退出登录";
            this.btnLogout.UseVisualStyleBackColor = true;
            this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
            // 
            // btnSyncInit
            // 
            this.btnSyncInit.Enabled = false;
            this.btnSyncInit.Location = new System.Drawing.Point(121, 98);
            this.btnSyncInit.Margin = new System.Windows.Forms.Padding(2);
            this.btnSyncInit.Name = "btnSyncInit";
            this.btnSyncInit.Size = new System.Drawing.Size(144, 58);
            this.btnSyncInit.TabIndex = 4;
            this.btnSyncInit.Text = "Sync init：数据初始化";
            this.btnSyncInit.UseVisualStyleBackColor = true;
            // 
            // btnUploadImage
            // 
            this.btnUploadImage.Enabled = false;
            this.btnUploadImage.Location = new System.Drawing.Point(404, 62);
            this.btnUploadImage.Margin = new System.Windows.Forms.Padding(2);
            this.btnUploadImage.Name = "btnUploadImage";
            this.btnUploadImage.Size = new System.Drawing.Size(237, 41);
            this.btnUploadImage.TabIndex = 5;
            this.btnUploadImage.Text = "Upload Image：上传图片";
            this.btnUploadImage.UseVisualStyleBackColor = true;
            this.btnUploadImage.Click += new System.EventHandler(this.btnUploadImage_Click);
            // 
            // btnUploadVideo
            // 
            this.btnUploadVideo.Enabled = false;
            this.btnUploadVideo.ForeColor = System.Drawing.Color.Red;
            this.btnUploadVideo.Location = new System.Drawing.Point(280, 126);
            this.btnUploadVideo.Margin = new System.Windows.Forms.Padding(2);
            this.btnUploadVideo.Name = "btnUploadVideo";
            this.btnUploadVideo.Size = new System.Drawing.Size(201, 99);
            this.btnUploadVideo.TabIndex = 6;
            this.btnUploadVideo.Text = "Upload Video：上传视屏";
            this.btnUploadVideo.UseVisualStyleBackColor = true;
            this.btnUploadVideo.Click += new System.EventHandler(this.btnUploadVideo_Click);
            // 
            // btnUploadVoice
            // 
            this.btnUploadVoice.Enabled = false;
            this.btnUploadVoice.Location = new System.Drawing.Point(235, 230);
            this.btnUploadVoice.Margin = new System.Windows.Forms.Padding(2);
            this.btnUploadVoice.Name = "btnUploadVoice";
            this.btnUploadVoice.Size = new System.Drawing.Size(167, 92);
            this.btnUploadVoice.TabIndex = 7;
            this.btnUploadVoice.Text = "Upload Voice：上传音频";
            this.btnUploadVoice.UseVisualStyleBackColor = true;
            this.btnUploadVoice.Click += new System.EventHandler(this.btnUploadVoice_Click);
            // 
            // btnUploadFile
            // 
            this.btnUploadFile.Enabled = false;
            this.btnUploadFile.Location = new System.Drawing.Point(604, 123);
            this.btnUploadFile.Margin = new System.Windows.Forms.Padding(2);
            this.btnUploadFile.Name = "btnUploadFile";
            this.btnUploadFile.Size = new System.Drawing.Size(239, 104);
            this.btnUploadFile.TabIndex = 8;
            this.btnUploadFile.Text = "Upload File：上传文件";
            this.btnUploadFile.UseVisualStyleBackColor = true;
            this.btnUploadFile.Click += new System.EventHandler(this.btnUploadFile_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(672, 331);
            this.button1.Margin = new System.Windows.Forms.Padding(2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(140, 77);
            this.button1.TabIndex = 9;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1327, 561);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnUploadFile);
            this.Controls.Add(this.btnUploadVoice);
            this.Controls.Add(this.btnUploadVideo);
            this.Controls.Add(this.btnUploadImage);
            this.Controls.Add(this.btnSyncInit);
            this.Controls.Add(this.btnLogout);
            this.Controls.Add(this.btnSyncCheck);
            this.Controls.Add(this.btnInit);
            this.Controls.Add(this.btnLogin);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
		#endregion

		private System.Windows.Forms.Button btnLogin;
		private System.Windows.Forms.Button btnInit;
        private System.Windows.Forms.Button btnSyncCheck;
        private System.Windows.Forms.Button btnLogout;
        private System.Windows.Forms.Button btnSyncInit;
        private System.Windows.Forms.Button btnUploadImage;
        private System.Windows.Forms.Button btnUploadVideo;
        private System.Windows.Forms.Button btnUploadVoice;
        private System.Windows.Forms.Button btnUploadFile;
        private System.Windows.Forms.Button button1;
    }
}
