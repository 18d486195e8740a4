namespace OutilsConcat
{
    partial class Form1
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnConcatener = new System.Windows.Forms.Button();
            this.lblRepArchive = new System.Windows.Forms.Label();
            this.btnAjouter = new System.Windows.Forms.Button();
            this.lvExports = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.btnSupprimer = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnConcatener
            // 
            this.btnConcatener.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnConcatener.Location = new System.Drawing.Point(322, 262);
            this.btnConcatener.Name = "btnConcatener";
            this.btnConcatener.Size = new System.Drawing.Size(200, 58);
            this.btnConcatener.TabIndex = 20;
            this.btnConcatener.Text = "Regrouper les archives sélectionnées";
            this.btnConcatener.UseVisualStyleBackColor = true;
            this.btnConcatener.Click += new System.EventHandler(this.btnConcatener_Click);
            // 
            // lblRepArchive
            // 
            this.lblRepArchive.AutoSize = true;
            this.lblRepArchive.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRepArchive.Location = new System.Drawing.Point(152, 25);
            this.lblRepArchive.Name = "lblRepArchive";
            this.lblRepArchive.Size = new System.Drawing.Size(476, 16);
            this.lblRepArchive.TabIndex = 18;
            this.lblRepArchive.Text = "Outil permettant de regrouper plusieurs archives du recueil Radiothérapie 2018.";
            // 
            // btnAjouter
            // 
            this.btnAjouter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAjouter.Location = new System.Drawing.Point(203, 203);
            this.btnAjouter.Name = "btnAjouter";
            this.btnAjouter.Size = new System.Drawing.Size(201, 33);
            this.btnAjouter.TabIndex = 19;
            this.btnAjouter.Text = "Ajouter une ou plusieurs archive(s)";
            this.btnAjouter.UseVisualStyleBackColor = true;
            this.btnAjouter.Click += new System.EventHandler(this.btnAjouter_Click);
            // 
            // lvExports
            // 
            this.lvExports.CheckBoxes = true;
            this.lvExports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvExports.FullRowSelect = true;
            this.lvExports.GridLines = true;
            this.lvExports.HideSelection = false;
            this.lvExports.Location = new System.Drawing.Point(24, 55);
            this.lvExports.Name = "lvExports";
            this.lvExports.Size = new System.Drawing.Size(812, 142);
            this.lvExports.TabIndex = 21;
            this.lvExports.UseCompatibleStateImageBehavior = false;
            this.lvExports.View = System.Windows.Forms.View.List;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Fichier à concaténer";
            this.columnHeader1.Width = 800;
            // 
            // btnSupprimer
            // 
            this.btnSupprimer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSupprimer.Location = new System.Drawing.Point(436, 203);
            this.btnSupprimer.Name = "btnSupprimer";
            this.btnSupprimer.Size = new System.Drawing.Size(192, 33);
            this.btnSupprimer.TabIndex = 22;
            this.btnSupprimer.Text = "Supprimer de la liste";
            this.btnSupprimer.UseVisualStyleBackColor = true;
            this.btnSupprimer.Click += new System.EventHandler(this.btnSupprimer_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(848, 332);
            this.Controls.Add(this.btnSupprimer);
            this.Controls.Add(this.lvExports);
            this.Controls.Add(this.btnConcatener);
            this.Controls.Add(this.lblRepArchive);
            this.Controls.Add(this.btnAjouter);
            this.Name = "Form1";
            this.Text = "Outil de regroupement d\'archives Recueil Radiothérapie 2018";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblRepArchive;
        private System.Windows.Forms.Button btnConcatener;
        private System.Windows.Forms.Button btnAjouter;
        private System.Windows.Forms.ListView lvExports;
        private System.Windows.Forms.Button btnSupprimer;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }
}
