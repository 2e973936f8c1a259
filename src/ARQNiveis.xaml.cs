/*
 * Builds the storey levels of the open Revit document from heights typed in metres, then adds
 * floor plan views for them. Radio-button handlers enable or reset each storey group's boxes, and
 * SomarNivel turns the typed heights into the elevation shown for each group. The create button
 * reads those boxes and converts metres to Revit's internal feet. It then calls ModificarNivel to
 * keep only the ground level, and in a second transaction adds the Subsolo, PavimentoTipo,
 * Cobertura, Barrilete, CasaMaquinas and Reservatorio levels plus a Topo level. The plan and clear
 * buttons act on whatever levels the document holds at that moment, and all Revit access goes
 * through _Metodos.RevitDB_Document.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace LORVARA
{
    public partial class ARQNiveis : Page
    {
        public ARQNiveis()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Validates the form, then replaces the document's levels in two steps. ModificarNivel
        /// runs in its own transaction and leaves only the ground level at its typed elevation. The
        /// criarNiveis transaction then adds all the other levels. Any exception, including one
        /// rethrown by ModificarNivel, lands in the catch below, so the creation transaction never
        /// starts if the ground-level step fails.
        /// </summary>
        private async void B_CriarNiveis_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the non-short-circuit &, so every reference is tested. If any listed box is
                // null, the click does nothing and shows no message.
                if (TB_peDireitoSubsolo != null & TB_numeroSubsolo != null & TB_NivelSubsolo != null &
                TB_peDireitoTerreo != null & TB_NivelTerreo != null &
                TB_peDireitoPavimentoTipo != null & TB_numeroPavimentoTipo != null & TB_NivelPavimentoTipo != null &
                TB_peDireitoCobertura != null & TB_NivelCobertura != null &
                TB_peDireitoBarrilete != null & TB_NivelBarrilete != null &
                TB_peDireitoCasaMaquinas != null & TB_NivelCasaMaquinas != null &
                TB_peDireitoReservatorio != null & TB_NivelReservatorio != null)
                {
                    // double.TryParse leaves 0 in the out value when the text is empty or not a
                    // number. A blank box therefore reads as 0, and for an enabled height or count
                    // box it fails the check below. Parsing uses the current culture, so the
                    // accepted decimal separator depends on it.
                    double.TryParse(TB_peDireitoSubsolo.Text, out double peDireitoSubsolo);
                    double.TryParse(TB_numeroSubsolo.Text, out double numeroSubsolo);
                    double.TryParse(TB_NivelSubsolo.Text, out double NivelSubsolo);

                    double.TryParse(TB_peDireitoTerreo.Text, out double peDireitoTerreo);
                    double.TryParse(TB_NivelTerreo.Text, out double NivelTerreo);

                    double.TryParse(TB_peDireitoPavimentoTipo.Text, out double peDireitoPavimentoTipo);
                    double.TryParse(TB_numeroPavimentoTipo.Text, out double numeroPavimentoTipo);
                    double.TryParse(TB_NivelPavimentoTipo.Text, out double NivelPavimentoTipo);

                    double.TryParse(TB_peDireitoCobertura.Text, out double peDireitoCobertura);
                    double.TryParse(TB_NivelCobertura.Text, out double NivelCobertura);

                    double.TryParse(TB_peDireitoBarrilete.Text, out double peDireitoBarrilete);
                    double.TryParse(TB_NivelBarrilete.Text, out double NivelBarrilete);

                    double.TryParse(TB_peDireitoCasaMaquinas.Text, out double peDireitoCasaMaquinas);
                    double.TryParse(TB_NivelCasaMaquinas.Text, out double NivelCasaMaquinas);

                    double.TryParse(TB_peDireitoReservatorio.Text, out double peDireitoReservatorio);
                    double.TryParse(TB_NivelReservatorio.Text, out double NivelReservatorio);



                    // Every enabled height (peDireito) box and every enabled count box must hold a
                    // value above 0; disabled boxes are skipped. Example: with Subsolo off, its
                    // boxes are disabled and hold "0" (written by RB_temSubsolo_Checked), so the 0
                    // passes here and later skips basement creation. The elevation (Nivel) boxes
                    // are not checked at all.
                    if ((TB_peDireitoSubsolo.IsEnabled == false || (TB_peDireitoSubsolo.IsEnabled == true && peDireitoSubsolo > 0)) &
                        (TB_peDireitoTerreo.IsEnabled == false || (TB_peDireitoTerreo.IsEnabled == true && peDireitoTerreo > 0)) &
                        (TB_peDireitoPavimentoTipo.IsEnabled == false || (TB_peDireitoPavimentoTipo.IsEnabled == true && peDireitoPavimentoTipo > 0)) &
                        (TB_peDireitoCobertura.IsEnabled == false || (TB_peDireitoCobertura.IsEnabled == true && peDireitoCobertura > 0)) &
                        (TB_peDireitoBarrilete.IsEnabled == false || (TB_peDireitoBarrilete.IsEnabled == true && peDireitoBarrilete > 0)) &
                        (TB_peDireitoCasaMaquinas.IsEnabled == false || (TB_peDireitoCasaMaquinas.IsEnabled == true && peDireitoCasaMaquinas > 0)) &
                        (TB_peDireitoReservatorio.IsEnabled == false || (TB_peDireitoReservatorio.IsEnabled == true && peDireitoReservatorio > 0)) &
                        (TB_numeroPavimentoTipo.IsEnabled == false || (TB_numeroPavimentoTipo.IsEnabled == true && numeroPavimentoTipo > 0)) &
                        (TB_numeroSubsolo.IsEnabled == false || (TB_numeroSubsolo.IsEnabled == true && numeroSubsolo > 0))
                        )
                    {
                        // Revit stores lengths in feet, so each metre value is converted before
                        // use; for example, 3 m becomes about 9.84 ft. Ground values are always
                        // converted, the other groups only when their radio button is checked. An
                        // unchecked group's values were reset to 0, so leaving them unconverted
                        // changes nothing. The counts are not lengths and stay as typed.
                        peDireitoTerreo = UnitUtils.ConvertToInternalUnits(peDireitoTerreo, UnitTypeId.Meters);
                        NivelTerreo = UnitUtils.ConvertToInternalUnits(NivelTerreo, UnitTypeId.Meters);

                        if (RB_temSubsolo.IsChecked == true)
                        {
                            peDireitoSubsolo = UnitUtils.ConvertToInternalUnits(peDireitoSubsolo, UnitTypeId.Meters);
                            NivelSubsolo = UnitUtils.ConvertToInternalUnits(NivelSubsolo, UnitTypeId.Meters);
                        }

                        if (RB_temPavimentoTipo.IsChecked == true)
                        {
                            peDireitoPavimentoTipo = UnitUtils.ConvertToInternalUnits(peDireitoPavimentoTipo, UnitTypeId.Meters);
                            NivelPavimentoTipo = UnitUtils.ConvertToInternalUnits(NivelPavimentoTipo, UnitTypeId.Meters);
                        }

                        if (RB_temCobertura.IsChecked == true)
                        {
                            peDireitoCobertura = UnitUtils.ConvertToInternalUnits(peDireitoCobertura, UnitTypeId.Meters);
                            NivelCobertura = UnitUtils.ConvertToInternalUnits(NivelCobertura, UnitTypeId.Meters);
                        }

                        if (RB_temBarrilete.IsChecked == true)
                        {
                            peDireitoBarrilete = UnitUtils.ConvertToInternalUnits(peDireitoBarrilete, UnitTypeId.Meters);
                            NivelBarrilete = UnitUtils.ConvertToInternalUnits(NivelBarrilete, UnitTypeId.Meters);
                        }

                        if (RB_temCasaMaquinas.IsChecked == true)
                        {
                            peDireitoCasaMaquinas = UnitUtils.ConvertToInternalUnits(peDireitoCasaMaquinas, UnitTypeId.Meters);
                            NivelCasaMaquinas = UnitUtils.ConvertToInternalUnits(NivelCasaMaquinas, UnitTypeId.Meters);
                        }

                        if (RB_temReservatorio.IsChecked == true)
                        {
                            peDireitoReservatorio = UnitUtils.ConvertToInternalUnits(peDireitoReservatorio, UnitTypeId.Meters);
                            NivelReservatorio = UnitUtils.ConvertToInternalUnits(NivelReservatorio, UnitTypeId.Meters);
                        }

                        // This commits on its own before criarNiveis starts. The deletion of all
                        // other levels therefore stays in the model even if a later step in
                        // criarNiveis fails and is rolled back. The ground level keeps, or takes,
                        // the name typed in TB_TagTerreo.
                        ModificarNivel(TB_TagTerreo.Text, NivelTerreo);

                        // Disposed at the end of this block: a failure before Commit rolls it back.
                        using Transaction criarNiveis = new Transaction(_Metodos.RevitDB_Document, "Criar Níveis");
                        criarNiveis.Start();
                        // Basements stack downward from the ground: level i sits at NivelTerreo -
                        // i * peDireitoSubsolo. Example: ground 0 m, basement height 3 m and 2
                        // basements give levels at -3 m and -6 m (stored in feet), named with the
                        // tag plus " 1" and " 2".
                        double nivelAtual = NivelTerreo - peDireitoSubsolo;

                        if (peDireitoSubsolo != 0)
                        {
                            // The loop compares an int with a double count, so a fractional count
                            // such as 2.5 creates 2 levels.
                            for (int i = 1; i <= numeroSubsolo; i++)
                            {
                                Level levelSubsolo = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, nivelAtual);
                                levelSubsolo.Name = TB_TagSubsolo.Text + " " + i;

                                nivelAtual -= peDireitoSubsolo;
                            }
                        }

                        // The typical floors begin one ground-storey height above the ground level
                        // and climb by peDireitoPavimentoTipo. After the loop, nivelAtual sits one
                        // typical height above the last floor, the same value SomarNivel shows for
                        // Cobertura. Example: ground 0, ground height 3 m and 2 floors of 3 m give
                        // floors at 3 m and 6 m, with nivelAtual at 9 m. With a count of 0, no
                        // floor is created and nivelAtual stays at ground plus ground height.
                        nivelAtual = NivelTerreo + peDireitoTerreo;

                        for (int i = 1; i <= numeroPavimentoTipo; i++)
                        {
                            Level levelPavimentoTipo = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, nivelAtual);
                            levelPavimentoTipo.Name = TB_TagPavimentoTipo.Text + " " + i;

                            nivelAtual += peDireitoPavimentoTipo;
                        }

                        // The upper groups are placed at the elevation read from their own Nivel
                        // box (filled by SomarNivel), not at nivelAtual. nivelAtual only adds each
                        // created group's height, so that Topo lands above the last one. A group
                        // whose height is 0 is skipped and adds nothing.
                        Level levelCobertura = null;
                        if (peDireitoCobertura != 0)
                        {
                            levelCobertura = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, NivelCobertura);
                            levelCobertura.Name = TB_TagCobertura.Text;

                            nivelAtual += peDireitoCobertura;
                        }

                        Level levelBarrilete = null;
                        if (peDireitoBarrilete != 0)
                        {
                            levelBarrilete = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, NivelBarrilete);
                            levelBarrilete.Name = TB_TagBarrilete.Text;

                            nivelAtual += peDireitoBarrilete;
                        }

                        Level levelCasaMaquinas = null;
                        if (peDireitoCasaMaquinas != 0)
                        {
                            levelCasaMaquinas = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, NivelCasaMaquinas);
                            levelCasaMaquinas.Name = TB_TagCasaMaquinas.Text;

                            nivelAtual += peDireitoCasaMaquinas;
                        }

                        Level levelReservatorio = null;
                        if (peDireitoReservatorio != 0)
                        {
                            levelReservatorio = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, NivelReservatorio);
                            levelReservatorio.Name = TB_TagReservatorio.Text;

                            nivelAtual += peDireitoReservatorio;
                        }

                        // Topo is always created, at the running sum. Continuing the example above
                        // with a 3 m Cobertura and no other groups, Cobertura goes at 9 m and Topo
                        // at 12 m. If nothing above the ground is created, Topo sits at ground
                        // elevation plus ground height.
                        double nivelTopo = nivelAtual;
                        Level levelTopo = Autodesk.Revit.DB.Level.Create(_Metodos.RevitDB_Document, nivelTopo);
                        levelTopo.Name = "Topo";

                        criarNiveis.Commit();

                        // Awaited only after the commit, so the success text passed with the
                        // L_MensagemAviso label to _Metodos.MostrarMensagem follows the saved
                        // changes.
                        await _Metodos.MostrarMensagem(L_MensagemAviso, "Níveis criados!");
                    }
                    else
                    {
                        // Each enabled box holding 0 receives focus in turn, so when several fail,
                        // the last one in this list keeps the focus. For example, a zero basement
                        // count wins over a zero ground height. Nothing is written to the model on
                        // this branch.
                        if (TB_peDireitoSubsolo.IsEnabled == true & peDireitoSubsolo == 0) TB_peDireitoSubsolo.Focus();
                        if (TB_peDireitoTerreo.IsEnabled == true & peDireitoTerreo == 0) TB_peDireitoTerreo.Focus();
                        if (TB_peDireitoPavimentoTipo.IsEnabled == true & peDireitoPavimentoTipo == 0) TB_peDireitoPavimentoTipo.Focus();
                        if (TB_peDireitoCobertura.IsEnabled == true & peDireitoCobertura == 0) TB_peDireitoCobertura.Focus();
                        if (TB_peDireitoBarrilete.IsEnabled == true & peDireitoBarrilete == 0) TB_peDireitoBarrilete.Focus();
                        if (TB_peDireitoCasaMaquinas.IsEnabled == true & peDireitoCasaMaquinas == 0) TB_peDireitoCasaMaquinas.Focus();
                        if (TB_peDireitoReservatorio.IsEnabled == true & peDireitoReservatorio == 0) TB_peDireitoReservatorio.Focus();
                        if (TB_numeroPavimentoTipo.IsEnabled == true & numeroPavimentoTipo == 0) TB_numeroPavimentoTipo.Focus();
                        if (TB_numeroSubsolo.IsEnabled == true & numeroSubsolo == 0) TB_numeroSubsolo.Focus();
                    }
                }
            }
            catch (Exception err)
            {
                // An error already shown and rethrown by ModificarNivel is shown again here, so a
                // failure in the ground-level step brings up two message boxes.
                MessageBox.Show("Erro\n(B_CriarNiveis_Click)\n" + err.Message);
            }
        }


        /// <summary>
        /// Gives the level named nomeNivel the elevation novaAltura (internal units), or creates
        /// it, and then deletes every other level. Errors are shown here and rethrown, so callers
        /// stop.
        /// </summary>
        private void ModificarNivel(string nomeNivel, double novaAltura)
        {
            try
            {
                // Cria um coletor de elementos para encontrar todos os níveis existentes
                FilteredElementCollector collector = new FilteredElementCollector(_Metodos.RevitDB_Document);
                // The list is taken before any change. A level created further down is therefore
                // not in it, and the deletion loop never reaches that level.
                ICollection<Element> niveisExistentes = collector.OfClass(typeof(Level)).ToElements();

                using (Transaction transacao = new Transaction(_Metodos.RevitDB_Document, "Modificar Nível"))
                {
                    transacao.Start();

                    // Verifica se o nível com o nome especificado já existe
                    bool nivelExistente = false;
                    Level novoNivel = null;

                    // Only the first level with a matching name has its elevation changed, because
                    // the loop stops there.
                    foreach (Element elemento in niveisExistentes)
                    {
                        if (elemento is Level nivel && nivel.Name == nomeNivel)
                        {
                            // Modifica a altura do nível existente
                            nivel.Elevation = novaAltura;
                            nivelExistente = true;
                            break;
                        }
                    }

                    // Se o nível não existir, cria um novo
                    if (!nivelExistente)
                    {
                        novoNivel = Level.Create(_Metodos.RevitDB_Document, novaAltura); // Crie o nível primeiro
                        novoNivel.Name = nomeNivel; // Defina o nome do nível
                    }

                    // Encontra e exclui todos os outros pavimentos, exceto o nível com o nome especificado
                    foreach (Element elemento in niveisExistentes)
                    {
                        // Deletion goes by name, not by identity: every collected level whose name
                        // differs from nomeNivel is deleted. The matched level survives because
                        // its name equals nomeNivel.
                        if (elemento is Level nivel && nivel.Name != nomeNivel)
                        {
                            _Metodos.RevitDB_Document.Delete(nivel.Id);
                        }
                    }

                    // Commit is reached only if every deletion succeeded. If Delete throws, the
                    // using disposes the uncommitted transaction, which also undoes the elevation
                    // change or the new level.
                    transacao.Commit();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(ModificarNivel)\n" + err.Message);
                throw;
            }
        }

        /// <summary>
        /// When the radio is checked, enables the Subsolo height, tag and count boxes. Otherwise it
        /// disables them, resets height, count and elevation to "0" and the tag to its default
        /// text, and that zero height makes B_CriarNiveis_Click skip basements. The elevation box
        /// is only reset here, never enabled or disabled. The null check covers the event firing
        /// before all controls exist.
        /// </summary>
        private void RB_temSubsolo_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TB_peDireitoSubsolo != null & TB_TagSubsolo != null & TB_NivelSubsolo != null)
                {
                    if (RB_temSubsolo.IsChecked == true)
                    {
                        TB_peDireitoSubsolo.IsEnabled = true;
                        TB_TagSubsolo.IsEnabled = true;
                        TB_numeroSubsolo.IsEnabled = true;
                    }
                    else
                    {
                        TB_peDireitoSubsolo.IsEnabled = false;
                        TB_peDireitoSubsolo.Text = "0";

                        TB_TagSubsolo.IsEnabled = false;
                        TB_TagSubsolo.Text = "Subsolo";

                        TB_numeroSubsolo.IsEnabled = false;
                        TB_numeroSubsolo.Text = "0";

                        TB_NivelSubsolo.Text = "0";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(RB_temSubsolo_Checked)\n" + err.Message);
            }
        }

        /// <summary>
        /// Same toggle for the typical floors. Resetting the count and height to "0" means no
        /// typical floor is created, and the height-times-count term in SomarNivel adds nothing.
        /// </summary>
        private void RB_temPavimentoTipo_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TB_peDireitoPavimentoTipo != null & TB_TagPavimentoTipo != null & TB_numeroPavimentoTipo != null & TB_NivelPavimentoTipo != null)
                {
                    if (RB_temPavimentoTipo.IsChecked == true)
                    {
                        TB_peDireitoPavimentoTipo.IsEnabled = true;
                        TB_TagPavimentoTipo.IsEnabled = true;
                        TB_numeroPavimentoTipo.IsEnabled = true;
                    }
                    else
                    {
                        TB_peDireitoPavimentoTipo.IsEnabled = false;
                        TB_peDireitoPavimentoTipo.Text = "0";

                        TB_TagPavimentoTipo.IsEnabled = false;
                        TB_TagPavimentoTipo.Text = "Pavimento Tipo";

                        TB_numeroPavimentoTipo.IsEnabled = false;
                        TB_numeroPavimentoTipo.Text = "0";

                        TB_NivelPavimentoTipo.Text = "0";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(RB_temPavimentoTipo_Checked)\n" + err.Message);
            }
        }

        /// <summary>
        /// Cobertura has no count box, so only its height and tag are toggled. Its elevation box is
        /// reset to "0" but not enabled here.
        /// </summary>
        private void RB_temCobertura_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TB_peDireitoCobertura != null & TB_TagCobertura != null & TB_NivelCobertura != null)
                {
                    if (RB_temCobertura.IsChecked == true)
                    {
                        TB_peDireitoCobertura.IsEnabled = true;
                        TB_TagCobertura.IsEnabled = true;
                    }
                    else
                    {
                        TB_peDireitoCobertura.IsEnabled = false;
                        TB_peDireitoCobertura.Text = "0";

                        TB_TagCobertura.IsEnabled = false;
                        TB_TagCobertura.Text = "Cobertura";

                        TB_NivelCobertura.Text = "0";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(RB_temCobertura_Checked)\n" + err.Message);
            }
        }

        /// <summary>
        /// Same toggle for Barrilete. A zero height makes both creation and SomarNivel skip this
        /// group, so the groups above it stack directly on the one below.
        /// </summary>
        private void RB_temBarrilete_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TB_peDireitoBarrilete != null & TB_TagBarrilete != null & TB_NivelBarrilete != null)
                {
                    if (RB_temBarrilete.IsChecked == true)
                    {
                        TB_peDireitoBarrilete.IsEnabled = true;
                        TB_TagBarrilete.IsEnabled = true;
                    }
                    else
                    {
                        TB_peDireitoBarrilete.IsEnabled = false;
                        TB_peDireitoBarrilete.Text = "0";

                        TB_TagBarrilete.IsEnabled = false;
                        TB_TagBarrilete.Text = "Barrilete";

                        TB_NivelBarrilete.Text = "0";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(RB_temBarrilete_Checked)\n" + err.Message);
            }
        }

        /// <summary>
        /// Same toggle for CasaMaquinas, with its own default tag text.
        /// </summary>
        private void RB_temCasaMaquinas_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TB_peDireitoCasaMaquinas != null & TB_TagCasaMaquinas != null & TB_NivelCasaMaquinas != null)
                {
                    if (RB_temCasaMaquinas.IsChecked == true)
                    {
                        TB_peDireitoCasaMaquinas.IsEnabled = true;
                        TB_TagCasaMaquinas.IsEnabled = true;
                    }
                    else
                    {
                        TB_peDireitoCasaMaquinas.IsEnabled = false;
                        TB_peDireitoCasaMaquinas.Text = "0";

                        TB_TagCasaMaquinas.IsEnabled = false;
                        TB_TagCasaMaquinas.Text = "Casa de máquinas";

                        TB_NivelCasaMaquinas.Text = "0";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(RB_temCasaMaquinas_Checked)\n" + err.Message);
            }
        }

        /// <summary>
        /// Same toggle for Reservatorio. As the highest group, its height only moves Topo when
        /// levels are created.
        /// </summary>
        private void RB_temReservatorio_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TB_peDireitoReservatorio != null & TB_TagReservatorio != null & TB_NivelReservatorio != null)
                {
                    if (RB_temReservatorio.IsChecked == true)
                    {
                        TB_peDireitoReservatorio.IsEnabled = true;
                        TB_TagReservatorio.IsEnabled = true;
                    }
                    else
                    {
                        TB_peDireitoReservatorio.IsEnabled = false;
                        TB_peDireitoReservatorio.Text = "0";

                        TB_TagReservatorio.IsEnabled = false;
                        TB_TagReservatorio.Text = "Reservatório";

                        TB_NivelReservatorio.Text = "0";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(RB_temReservatorio_Checked)\n" + err.Message);
            }
        }

        /// <summary>
        /// Recomputes the displayed elevation of each group from the ground elevation and the
        /// heights, in the units typed (read as metres by B_CriarNiveis_Click). A group's Nivel box
        /// is written only when its own height is not 0, so a switched-off group keeps the "0" its
        /// radio handler wrote. The parsed Nivel values other than NivelTerreo are not used in any
        /// sum.
        /// </summary>
        private void SomarNivel(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (TB_peDireitoSubsolo != null & TB_NivelSubsolo != null &
                    TB_peDireitoTerreo != null & TB_NivelTerreo != null &
                    TB_peDireitoPavimentoTipo != null & TB_numeroPavimentoTipo != null & TB_NivelPavimentoTipo != null &
                    TB_peDireitoCobertura != null & TB_NivelCobertura != null &
                    TB_peDireitoBarrilete != null & TB_NivelBarrilete != null &
                    TB_peDireitoCasaMaquinas != null & TB_NivelCasaMaquinas != null &
                    TB_peDireitoReservatorio != null & TB_NivelReservatorio != null)
                {
                    double.TryParse(TB_peDireitoSubsolo.Text, out double peDireitoSubsolo);
                    double.TryParse(TB_NivelSubsolo.Text, out double NivelSubsolo);

                    double.TryParse(TB_peDireitoTerreo.Text, out double peDireitoTerreo);
                    double.TryParse(TB_NivelTerreo.Text, out double NivelTerreo);

                    double.TryParse(TB_peDireitoPavimentoTipo.Text, out double peDireitoPavimentoTipo);
                    double.TryParse(TB_numeroPavimentoTipo.Text, out double numeroPavimentoTipo);
                    double.TryParse(TB_NivelPavimentoTipo.Text, out double NivelPavimentoTipo);

                    double.TryParse(TB_peDireitoCobertura.Text, out double peDireitoCobertura);
                    double.TryParse(TB_NivelCobertura.Text, out double NivelCobertura);

                    double.TryParse(TB_peDireitoBarrilete.Text, out double peDireitoBarrilete);
                    double.TryParse(TB_NivelBarrilete.Text, out double NivelBarrilete);

                    double.TryParse(TB_peDireitoCasaMaquinas.Text, out double peDireitoCasaMaquinas);
                    double.TryParse(TB_NivelCasaMaquinas.Text, out double NivelCasaMaquinas);

                    double.TryParse(TB_peDireitoReservatorio.Text, out double peDireitoReservatorio);
                    double.TryParse(TB_NivelReservatorio.Text, out double NivelReservatorio);


                    if (peDireitoSubsolo != 0)
                    {
                        // The box shows only the first basement, one basement height below ground;
                        // deeper basements are spaced by the same height when the levels are
                        // created.
                        TB_NivelSubsolo.Text = (NivelTerreo - peDireitoSubsolo).ToString();
                    }

                    // The typical floors start one ground storey above the ground level, and the rows
                    // above count from there, also when there are no typical floors.
                    NivelPavimentoTipo = NivelTerreo + peDireitoTerreo;

                    if (peDireitoPavimentoTipo != 0)
                    {
                        TB_NivelPavimentoTipo.Text = (NivelTerreo + peDireitoTerreo).ToString();
                    }

                    if (peDireitoCobertura != 0)
                    {
                        // Cobertura sits above all typical floors. Example: ground 0, ground
                        // height 3 and 10 floors of 2.8 give 3 + 28 = 31. With no typical floors,
                        // it equals ground plus ground height.
                        TB_NivelCobertura.Text = (NivelPavimentoTipo + peDireitoPavimentoTipo * numeroPavimentoTipo).ToString();
                    }

                    if (peDireitoBarrilete != 0)
                    {
                        // Each higher group adds the heights of every group below it. Continuing
                        // the example, a 3 m Cobertura puts Barrilete at 34, and a zero-height
                        // group adds nothing, so the next group stacks directly.
                        TB_NivelBarrilete.Text = (NivelPavimentoTipo + peDireitoPavimentoTipo * numeroPavimentoTipo + peDireitoCobertura).ToString();
                    }

                    if (peDireitoCasaMaquinas != 0)
                    {
                        TB_NivelCasaMaquinas.Text = (NivelPavimentoTipo + peDireitoPavimentoTipo * numeroPavimentoTipo + peDireitoCobertura + peDireitoBarrilete).ToString();
                    }

                    if (peDireitoReservatorio != 0)
                    {
                        TB_NivelReservatorio.Text = (NivelPavimentoTipo + peDireitoPavimentoTipo * numeroPavimentoTipo + peDireitoCobertura + peDireitoBarrilete + peDireitoCasaMaquinas).ToString();
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(SomarNivel)\n" + err.Message);
            }
        }

        /// <summary>
        /// Adds a floor plan named after each level that has no plan view yet. Levels and plan
        /// views are collected once, before any change. Each new plan gets its own transaction
        /// inside a group, so any failure rolls back every plan made in this click.
        /// </summary>
        private async void B_CriarPlantaPiso_Click(object sender, RoutedEventArgs e)
        {
            FilteredElementCollector levelCollector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            ElementCategoryFilter levelCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Levels);
            // Collected by category; the is Level test below keeps only Level instances.
            List<Element> niveisExistentes = levelCollector.WherePasses(levelCategoryFilter).ToList();

            FilteredElementCollector viewCollector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            ElementCategoryFilter viewCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Views);
            ElementClassFilter viewClassFilter = new ElementClassFilter(typeof(ViewPlan));
            LogicalAndFilter viewFilter = new LogicalAndFilter(viewCategoryFilter, viewClassFilter);
            List<Element> existingPlanViews = viewCollector.WherePasses(viewFilter).ToList();

            TransactionGroup transactionGroup = new TransactionGroup(_Metodos.RevitDB_Document, "Criar Plantas de Piso");

            try
            {
                transactionGroup.Start();

                foreach (Element nivelExistente in niveisExistentes)
                {
                    if (nivelExistente is Level nivel)
                    {
                        bool plantaDePisoJaExiste = false;

                        foreach (Element existingView in existingPlanViews)
                        {
                            if (existingView is ViewPlan existingPlanView)
                            {
                                // Any ViewPlan tied to the level counts, so a level that already
                                // has, for example, a ceiling plan gets no new floor plan. Views
                                // with no GenLevel are passed over by the null check.
                                if (existingPlanView.GenLevel != null && existingPlanView.GenLevel.Id == nivel.Id)
                                {
                                    plantaDePisoJaExiste = true;
                                    break;
                                }
                            }
                        }


                        if (!plantaDePisoJaExiste)
                        {
                            using Transaction transaction = new Transaction(_Metodos.RevitDB_Document, "Criar Planta de Piso");
                            transaction.Start();

                            // The view types are looked up again for every level that lacks a
                            // plan. The first ViewFamilyType whose family is FloorPlan is used.
                            FilteredElementCollector viewFamilyTypesCollector = new FilteredElementCollector(_Metodos.RevitDB_Document);
                            ElementClassFilter viewFamilyTypeFilter = new ElementClassFilter(typeof(ViewFamilyType));
                            List<Element> viewFamilyTypes = viewFamilyTypesCollector.WherePasses(viewFamilyTypeFilter).ToList();

                            ElementId plantaDePisoTypeId = ElementId.InvalidElementId;

                            foreach (Element viewFamilyType in viewFamilyTypes)
                            {
                                if (viewFamilyType is ViewFamilyType planViewType && planViewType.ViewFamily == ViewFamily.FloorPlan)
                                {
                                    plantaDePisoTypeId = planViewType.Id;
                                    break;
                                }
                            }

                            // When the document has no floor-plan view type, no view is made and
                            // the empty transaction is still committed. The level is left without
                            // a plan and no error is shown.
                            if (plantaDePisoTypeId != ElementId.InvalidElementId)
                            {
                                ViewPlan novaPlantaDePiso = ViewPlan.Create(_Metodos.RevitDB_Document, plantaDePisoTypeId, nivel.Id);
                                // The view takes the level's name. This throws if a plan of that
                                // type already has the name; this transaction is then rolled back
                                // as it is disposed, and the catch rolls back the whole group.
                                novaPlantaDePiso.Name = nivel.Name;
                            }

                            transaction.Commit();
                        }
                    }
                }

                // Merges the committed inner transactions into a single undo entry named "Criar
                // Plantas de Piso".
                transactionGroup.Assimilate();

                await _Metodos.MostrarMensagem(L_MensagemAviso, "Plantas de piso criadas!");
            }
            catch (Exception err)
            {
                // Rolling back the group also undoes plans already committed by earlier inner
                // transactions.
                transactionGroup.RollBack();
                MessageBox.Show("Erro\n(B_CriarPlantaPiso_Click)\n" + err.Message);
            }
        }

        /// <summary>
        /// Clears the document's levels by calling ModificarNivel with the fixed name "Pavimento
        /// Térreo" at elevation 0: that level is kept or created, and every other level is deleted.
        /// On failure, ModificarNivel has already shown its own message and rethrown. The second
        /// message here asks the user to go to an elevation view.
        /// </summary>
        private async void B_Limpar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ModificarNivel("Pavimento Térreo", 0);

                await _Metodos.MostrarMensagem(L_MensagemAviso, "Níveis excluídos!");
            }
            catch (Exception err)
            {
                MessageBox.Show("Vá para a vista de elevação: " + err.Message);
            }
        }



        // Volta para a tela anterior
        private void B_Voltar_Click(object sender, RoutedEventArgs e) => NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
    }
}
