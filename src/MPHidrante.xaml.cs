/*
 * Computes the fire hydrant calculation memorial for a Revit model from a WPF form and writes the
 * results back as text parameters. On load, the page fills its combo boxes and restores the form
 * from _Metodos.Global. On calculate, it validates every box, then clears and rebinds the
 * parameters of the instance named in TB_NomeMemorial. It also renumbers the Mark of the instances
 * named in TB_NomeHidrante and gathers lengths, losses and elevations of the elements whose
 * comments or Mark contain each stretch text. Those totals feed a flow and pressure computation
 * for up to four simultaneous hydrants and the BiPa and BiRi stretches. Everything shares many
 * fields, so the call order inside btn_Calcular_Click is what makes the totals correct.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace LORVARA
{
    /// <summary>
    /// Interação lógica para MPHidrante.xaml
    /// </summary>
    public partial class MPHidrante : Page
    {
        /// <summary>
        /// Holds, as strings, the ids of matched elements that lack the loss parameter and of
        /// levels that lack the elevation parameter, both found in ElementParameterFilter_OMEA. It
        /// is emptied at the start of each calculation and grows across every OMEA call of that
        /// run, so an element matched by more than one stretch text can appear more than once.
        /// btn_ErrdoId_Click displays it.
        /// </summary>
        private List<string> idsInstancias = new List<string>();
        public MPHidrante()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets button visibility from two values held in _Metodos, fills the combo boxes with
        /// their fixed lists, and then puts back any form text saved in _Metodos.Global by an
        /// earlier visit to the page.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_Metodos.VoltarPagMedida)
            {
                B_Voltar.Visibility = Visibility.Visible;
            }
            else
            {
                B_Voltar.Visibility = Visibility.Collapsed;
            }
            // The error-id and sample-data buttons are shown only when _Metodos.UsuarioNivel is
            // exactly the string "7"; any other value, null included, collapses both.
            if(_Metodos.UsuarioNivel == "7")
            {
                ErroId.Visibility = Visibility.Visible; 
                Carregar.Visibility = Visibility.Visible;
            }
            else
            {
                ErroId.Visibility = Visibility.Collapsed; 
                Carregar.Visibility = Visibility.Collapsed; 
            }
            // The item lists are assigned before the saved text is restored, so each combo box
            // already holds its choices when its Text is set.
            CarregarComboBox();
            CarregarDadosPreenchidos();
        }
        //Definindo todos os parâmetros do Memorial de Cálculo do Hidrante (Do parâmetro "End" até "Tag4Hid")
        private Parameter P_End, P_Ocu, P_Ris, P_RespUso, P_RespTec, P_CREA, P_Norma, P_DMang, P_CMang, P_LMang, P_CTubo, P_MatTubo, P_TipoEsg, P_DEsg, P_RiVol, P_RiPos, P_QtdHid, P_JtTotal, P_NPSH, P_Hman, P_QTotal, P_Pot;
        /// <summary>
        /// Each P_ field is a Parameter object taken from the memorial instance by
        /// CarregarParametros, so a Set through it changes that element and has to run inside an
        /// open transaction. A field is null when the instance has no parameter of that name:
        /// LimparParametros skips such fields, while in the write block of btn_Calcular_Click a
        /// null field throws and the whole block is rolled back.
        /// </summary>
        private Parameter P_T1Hid, P_T2Hid, P_T3Hid, P_T4Hid, P_TBiPa, P_TBiRi, P_El1Hid, P_El2Hid, P_El3Hid, P_El4Hid, P_ElBiPa, P_ElBiRi, P_Q1Hid, P_Q2Hid, P_Q3Hid, P_Q4Hid, P_QBiPa, P_QBiRi, P_P1Hid, P_P2Hid, P_P3Hid, P_P4Hid;
        private Parameter P_PBiPa, P_PBiRi, P_Je1Hid, P_Je2Hid, P_Je3Hid, P_Je4Hid, P_Jm1Hid, P_Jm2Hid, P_Jm3Hid, P_Jm4Hid, P_D1Hid, P_D2Hid, P_D3Hid, P_D4Hid, P_DBiPa, P_DBiRi, P_Lr1Hid, P_Lr2Hid, P_Lr3Hid, P_Lr4Hid, P_LrBiPa, P_LrBiRi;
        private Parameter P_Lv1Hid, P_Lv2Hid, P_Lv3Hid, P_Lv4Hid, P_LvBiPa, P_LvBiRi, P_Lt1Hid, P_Lt2Hid, P_Lt3Hid, P_Lt4Hid, P_LtBiPa, P_LtBiRi, P_Ju1Hid, P_Ju2Hid, P_Ju3Hid, P_Ju4Hid, P_JuBiPa, P_JuBiRi, P_Jt1Hid, P_Jt2Hid, P_Jt3Hid;
        private Parameter P_Jt4Hid, P_JtBiPa, P_JtBiRi, P_Ve1Hid, P_Ve2Hid, P_Ve3Hid, P_Ve4Hid, P_VeBiPa, P_VeBiRi, P_Mo1Hid, P_Mo2Hid, P_Mo3Hid, P_Mo4Hid, P_MoBiPa, P_MoBiRi, P_VarMCA1, P_VarMCA2, P_VarMCA3, P_Tag1Hid, P_Tag2Hid, P_Tag3Hid, P_Tag4Hid;
        /// <summary>
        /// Number of hydrants in the calculation, parsed from TB_QtdHid just before the filter
        /// passes. ProcessarFiltrosHidraulicos and every "QtdHidCalc &lt; n" guard read it, so it
        /// must be set before them. Values above 4 act like 4. With 0, the first hydrant's gathered
        /// totals are zeroed but its flow and pressure are still computed from P1Hid.
        /// </summary>
        private int QtdHidCalc;
        //Definindo todos os parâmetros dos hidrantes (Do parâmetro "Elevacao_1Hid" até "Elevacao_RI")
        private Parameter Elevacao_1Hid, Elevacao_2Hid, Elevacao_3Hid, Elevacao_4Hid, Elevacao_PA, Elevacao_BI, Elevacao_RI;
        /// <summary>
        /// Absolute elevations in metres, each the offset parameter of a matched element plus its
        /// level's elevation. ElementParameterFilter_OMEA assigns rather than adds, so with several
        /// qualifying elements the last one processed decides the value. The Parameter fields on
        /// the line above only keep the level parameter used for it.
        /// </summary>
        private double SumElevacao_1Hid, SumElevacao_2Hid, SumElevacao_3Hid, SumElevacao_4Hid, SumElevacao_PA, SumElevacao_BI, SumElevacao_RI;
        //Definindo todos os parâmetros de Spc (Do parâmetro "SPC_1Hid" até "SPC_BiRi")
        private double SPC_1Hid, SPC_2Hid, SPC_3Hid, SPC_4Hid, SPC_BiPa, SPC_BiRi;
        //Definindo todos os parâmetros de PdC (Do parâmetro "PdC_1Hid_OPA" até "PdC_BiRi_OPF")
        private double PdC_1Hid_OPA, PdC_2Hid_OPA, PdC_3Hid_OPA, PdC_4Hid_OPA, PdC_BiPa_OPA, PdC_BiRi_OPA;
        /// <summary>
        /// PdC_*_OPA sums the loss parameter of matched equipment or accessories, and PdC_*_OPF
        /// sums that of matched fittings, both in metres. Index 1 to 4 are the hydrants, and BiPa
        /// and BiRi are indices 5 and 6. btn_Calcular_Click adds both totals to the pipe length of
        /// the same index to get the stretch's total length.
        /// </summary>
        private double PdC_1Hid_OPF, PdC_2Hid_OPF, PdC_3Hid_OPF, PdC_4Hid_OPF, PdC_BiPa_OPF, PdC_BiRi_OPF;
        /// <summary>
        /// Holds the last diameter or radius converted to Revit internal units by the pipe or
        /// fitting pass; it is overwritten for every element written.
        /// </summary>
        private double CTIU;
        /// <summary>
        /// Diameters in millimetres, parsed from the form before the filter passes, which write
        /// them into pipes as diameters and into fittings as radii. VarMaxMo is the allowed
        /// difference between consecutive hydrant pressures in the search loops. If TB_VarMaxMo is
        /// blank or not numeric it stays 0, and those loops then stop only on an exact match or
        /// after 100 passes.
        /// </summary>
        private double D1Hid, D2Hid, D3Hid, D4Hid, DBiPa, DBiRi, DDT, VarMaxMo;
        /// <summary>
        /// Finds the family instances whose Name equals TB_NomeMemorial.Text and binds every P_
        /// field to the parameter of the same name on that instance. If nothing matches, the loop
        /// body never runs and the fields keep whatever they held before, which is null on the
        /// first call.
        /// </summary>
        private void CarregarParametros()
        {
            List<FamilyInstance> listFamilyInstance = SelectFamilyInstance(TB_NomeMemorial.Text).Cast<FamilyInstance>().ToList();
            foreach (var element in listFamilyInstance)
            {
                // Every pass overwrites all fields, so when several instances share the name, the
                // last one enumerated supplies the parameters. LookupParameter gives null for a
                // name the instance does not have.
                P_End = element.LookupParameter("End");
                P_Ocu = element.LookupParameter("Ocu");
                P_Ris = element.LookupParameter("Ris");
                P_RespUso = element.LookupParameter("RespUso");
                P_RespTec = element.LookupParameter("RespTec");
                P_CREA = element.LookupParameter("CREA");
                P_Norma = element.LookupParameter("Norma");
                P_DMang = element.LookupParameter("DMang");
                P_CMang = element.LookupParameter("CMang");
                P_LMang = element.LookupParameter("LMang");
                P_CTubo = element.LookupParameter("CTubo");
                P_MatTubo = element.LookupParameter("MatTubo");
                P_TipoEsg = element.LookupParameter("TipoEsg");
                P_DEsg = element.LookupParameter("DEsg");
                P_RiVol = element.LookupParameter("RiVol");
                P_RiPos = element.LookupParameter("RiPos");
                P_QtdHid = element.LookupParameter("QtdHid");
                P_JtTotal = element.LookupParameter("JtTotal");
                P_NPSH = element.LookupParameter("NPSH");
                P_Hman = element.LookupParameter("Hman");
                P_QTotal = element.LookupParameter("QTotal");
                P_Pot = element.LookupParameter("Pot");
                P_T1Hid = element.LookupParameter("T1Hid");
                P_T2Hid = element.LookupParameter("T2Hid");
                P_T3Hid = element.LookupParameter("T3Hid");
                P_T4Hid = element.LookupParameter("T4Hid");
                P_TBiPa = element.LookupParameter("TBiPa");
                P_TBiRi = element.LookupParameter("TBiRi");
                P_El1Hid = element.LookupParameter("El1Hid");
                P_El2Hid = element.LookupParameter("El2Hid");
                P_El3Hid = element.LookupParameter("El3Hid");
                P_El4Hid = element.LookupParameter("El4Hid");
                P_ElBiPa = element.LookupParameter("ElBiPa");
                P_ElBiRi = element.LookupParameter("ElBiRi");
                P_Q1Hid = element.LookupParameter("Q1Hid");
                P_Q2Hid = element.LookupParameter("Q2Hid");
                P_Q3Hid = element.LookupParameter("Q3Hid");
                P_Q4Hid = element.LookupParameter("Q4Hid");
                P_QBiPa = element.LookupParameter("QBiPa");
                P_QBiRi = element.LookupParameter("QBiRi");
                P_P1Hid = element.LookupParameter("P1Hid");
                P_P2Hid = element.LookupParameter("P2Hid");
                P_P3Hid = element.LookupParameter("P3Hid");
                P_P4Hid = element.LookupParameter("P4Hid");
                P_PBiPa = element.LookupParameter("PBiPa");
                P_PBiRi = element.LookupParameter("PBiRi");
                P_Je1Hid = element.LookupParameter("Je1Hid");
                P_Je2Hid = element.LookupParameter("Je2Hid");
                P_Je3Hid = element.LookupParameter("Je3Hid");
                P_Je4Hid = element.LookupParameter("Je4Hid");
                P_Jm1Hid = element.LookupParameter("Jm1Hid");
                P_Jm2Hid = element.LookupParameter("Jm2Hid");
                P_Jm3Hid = element.LookupParameter("Jm3Hid");
                P_Jm4Hid = element.LookupParameter("Jm4Hid");
                P_D1Hid = element.LookupParameter("D1Hid");
                P_D2Hid = element.LookupParameter("D2Hid");
                P_D3Hid = element.LookupParameter("D3Hid");
                P_D4Hid = element.LookupParameter("D4Hid");
                P_DBiPa = element.LookupParameter("DBiPa");
                P_DBiRi = element.LookupParameter("DBiRi");
                P_Lr1Hid = element.LookupParameter("Lr1Hid");
                P_Lr2Hid = element.LookupParameter("Lr2Hid");
                P_Lr3Hid = element.LookupParameter("Lr3Hid");
                P_Lr4Hid = element.LookupParameter("Lr4Hid");
                P_LrBiPa = element.LookupParameter("LrBiPa");
                P_LrBiRi = element.LookupParameter("LrBiRi");
                P_Lv1Hid = element.LookupParameter("Lv1Hid");
                P_Lv2Hid = element.LookupParameter("Lv2Hid");
                P_Lv3Hid = element.LookupParameter("Lv3Hid");
                P_Lv4Hid = element.LookupParameter("Lv4Hid");
                P_LvBiPa = element.LookupParameter("LvBiPa");
                P_LvBiRi = element.LookupParameter("LvBiRi");
                P_Lt1Hid = element.LookupParameter("Lt1Hid");
                P_Lt2Hid = element.LookupParameter("Lt2Hid");
                P_Lt3Hid = element.LookupParameter("Lt3Hid");
                P_Lt4Hid = element.LookupParameter("Lt4Hid");
                P_LtBiPa = element.LookupParameter("LtBiPa");
                P_LtBiRi = element.LookupParameter("LtBiRi");
                P_Ju1Hid = element.LookupParameter("Ju1Hid");
                P_Ju2Hid = element.LookupParameter("Ju2Hid");
                P_Ju3Hid = element.LookupParameter("Ju3Hid");
                P_Ju4Hid = element.LookupParameter("Ju4Hid");
                P_JuBiPa = element.LookupParameter("JuBiPa");
                P_JuBiRi = element.LookupParameter("JuBiRi");
                P_Jt1Hid = element.LookupParameter("Jt1Hid");
                P_Jt2Hid = element.LookupParameter("Jt2Hid");
                P_Jt3Hid = element.LookupParameter("Jt3Hid");
                P_Jt4Hid = element.LookupParameter("Jt4Hid");
                P_JtBiPa = element.LookupParameter("JtBiPa");
                P_JtBiRi = element.LookupParameter("JtBiRi");
                P_Ve1Hid = element.LookupParameter("Ve1Hid");
                P_Ve2Hid = element.LookupParameter("Ve2Hid");
                P_Ve3Hid = element.LookupParameter("Ve3Hid");
                P_Ve4Hid = element.LookupParameter("Ve4Hid");
                P_VeBiPa = element.LookupParameter("VeBiPa");
                P_VeBiRi = element.LookupParameter("VeBiRi");
                P_Mo1Hid = element.LookupParameter("Mo1Hid");
                P_Mo2Hid = element.LookupParameter("Mo2Hid");
                P_Mo3Hid = element.LookupParameter("Mo3Hid");
                P_Mo4Hid = element.LookupParameter("Mo4Hid");
                P_MoBiPa = element.LookupParameter("MoBiPa");
                P_MoBiRi = element.LookupParameter("MoBiRi");
                P_VarMCA1 = element.LookupParameter("VarMCA1");
                P_VarMCA2 = element.LookupParameter("VarMCA2");
                P_VarMCA3 = element.LookupParameter("VarMCA3");
                // The four tag parameters are looked up by names containing a space, unlike the
                // others; ElementParameterFilter_OMEA may later replace these fields with the Mark
                // parameter of matched equipment.
                P_Tag1Hid = element.LookupParameter("T 1HID");
                P_Tag2Hid = element.LookupParameter("T 2HID");
                P_Tag3Hid = element.LookupParameter("T 3HID");
                P_Tag4Hid = element.LookupParameter("T 4HID");
            }
        }
        /// <summary>
        /// Writes "---" into the result parameters bound by CarregarParametros, all within one
        /// transaction that commits on its own. In a calculation it runs before the write block, so
        /// if that later transaction rolls back, the memorial is left showing "---" rather than the
        /// previous results.
        /// </summary>
        private void LimparParametros()
        {
            using (Transaction t_param = new Transaction(_Metodos.RevitDB_Document, "parameter"))
            {
                try
                {
                    t_param.Start();
                    // Define o parâmetro
                    List<Parameter> parameters = new List<Parameter>()
                    {P_End,P_Ocu,P_Ris,P_RespUso,P_RespTec,P_CREA,P_Norma,P_DMang,P_CMang,P_LMang,P_CTubo,P_MatTubo,P_TipoEsg,P_DEsg,P_RiVol,P_RiPos,P_QtdHid,P_JtTotal,P_NPSH,P_Hman,P_QTotal,P_Pot,P_T1Hid,P_T2Hid,P_T3Hid,P_T4Hid,P_TBiPa,P_TBiRi,P_El1Hid,
                    P_El2Hid,P_El3Hid,P_El4Hid,P_ElBiPa,P_ElBiRi,P_Q1Hid,P_Q2Hid,P_Q3Hid,P_Q4Hid,P_QBiPa,P_QBiRi,P_P1Hid,P_P2Hid,P_P3Hid,P_P4Hid,P_PBiPa,P_PBiRi,P_Je1Hid,P_Je2Hid,P_Je3Hid,P_Je4Hid,P_Jm1Hid,P_Jm2Hid,P_Jm3Hid,P_Jm4Hid,P_D1Hid,P_D2Hid,P_D3Hid,P_D4Hid,P_DBiPa,P_DBiRi,P_Lr1Hid,
                    P_Lr2Hid,P_Lr3Hid,P_Lr4Hid,P_LrBiPa,P_LrBiRi,P_Lv1Hid,P_Lv2Hid,P_Lv3Hid,P_Lv4Hid,P_LvBiPa,P_LvBiRi,P_Lt1Hid,P_Lt2Hid,P_Lt3Hid,P_Lt4Hid,P_LtBiPa,P_LtBiRi,P_Ju1Hid,P_Ju2Hid,P_Ju3Hid,P_Ju4Hid,P_JuBiPa,P_JuBiRi,P_Jt1Hid,
                    P_Jt2Hid,P_Jt3Hid,P_Jt4Hid,P_JtBiPa,P_JtBiRi,P_Ve1Hid,P_Ve2Hid,P_Ve3Hid,P_Ve4Hid,P_VeBiPa,P_VeBiRi,P_Mo1Hid,P_Mo2Hid,P_Mo3Hid,P_Mo4Hid,P_MoBiPa,P_MoBiRi,P_VarMCA1,P_VarMCA2,P_VarMCA3};
                    // The four P_Tag fields are not in this list, so clearing leaves those
                    // parameters as they are.
                    foreach (var item in parameters)
                    {
                        // Null fields, for parameters the instance lacks, and parameters that
                        // currently have no value are skipped and keep their state.
                        if (item != null && item.HasValue) { item.Set("---"); }
                    }
                    // The commit and the message run only when every Set succeeded. Any exception
                    // goes to the catch, which shows it and rolls back the whole clearing.
                    t_param.Commit();
                    LblMensagem.Content = "Memorial limpo!";
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Erro ao definir parâmetro: " + ex.Message);
                    t_param.RollBack();
                }
            }
        }
        /// <summary>
        /// Builds each fixed list on every call and assigns it as a combo box source. Several
        /// entries are later compared as exact text or parsed as numbers, so changing their wording
        /// or format changes what btn_Calcular_Click computes.
        /// </summary>
        private void CarregarComboBox()
        {
            // Lista de opções a ser exibida no ComboBox
            var ocupacao = new List<string>
            {
                "(A-1) Habitação unifamiliar",
                "(A-2) Habitação multifamiliar",
                "(A-3) Habitação coletiva",
                "(B-1) Hotel e assemelhado",
                "(B-2) Hotel residencial",
                "(C-1) Comércio com baixa carga de incêndio",
                "(C-2) Comércio com média e alta carga de incêndio",
                "(C-3) Shopping centers",
                "(D-1) Local para prestação de serviço profissional ou condução de negócios",
                "(D-2) Agência bancária",
                "(D-3) Serviço de reparação (exceto os classificados em G-4)",
                "(D-4) Laboratório",
                "(D-5) Teleatendimento em geral",
                "(E-1) Escola em geral",
                "(E-2) Escola especial",
                "(E-3) Espaço para cultura física",
                "(E-4) Centro de treinamento profissional",
                "(E-5) Pré-escola",
                "(E-6) Escola para portadores de deficiências",
                "(F-1) Local onde há objeto de valor inestimável",
                "(F-2) Local religioso e velório",
                "(F-3) Centro esportivo e de exibição",
                "(F-4) Estação e terminal de passageiro",
                "(F-5) Arte cênica e auditório",
                "(F-6) Casas noturnas",
                "(F-7) Construção provisória e evento temporário",
                "(F-8) Local para refeição",
                "(F-9) Recreação pública",
                "(F-10) Exposição de objetos ou animais",
                "(F-11) Edificações de Caráter Regional",
                "(F-12) Clubes sociais, comunitários e de diversão",
                "(G-1) Garagem e estacionamento sem acesso de público e sem abastecimento",
                "(G-2) Garagem e estacionamento com acesso de público e sem abastecimento",
                "(G-3) Local dotado de abastecimento de combustível",
                "(G-4) Serviço de conservação, manutenção e reparos",
                "(G-5) Hangares",
                "(G-6) Marinas, garagens e estacionamentos náuticos",
                "(H-1) Hospital veterinário e assemelhados",
                "(H-2) Local onde pessoas requerem cuidados especiais por limitações físicas ou mentais",
                "(H-3) Hospital e assemelhado",
                "(H-4) Edificações das forças armadas e de segurança pública",
                "(H-5) Local onde a liberdade das pessoas sofre restrições",
                "(H-6) Clínica e consultório médico e odontológico",
                "(I-1) Locais onde as atividades exercidas e os materiais utilizados apresentam baixo potencial de incêndio. Locais com carga de incêndio de até 300MJ/m2",
                "(I-2) Locais onde as atividades exercidas e os materiais utilizados apresentam médio potencial de incêndio. Locais com carga de incêndio acima de 300 até 1.200MJ/m2",
                "(I-3) Locais onde há alto risco de incêndio. Locais com carga de incêndio acima de 1.200MJ/m²",
                "(J-1) Depósitos de material incombustível",
                "(J-2) Todo tipo de Depósito",
                "(J-3) Todo tipo de Depósito",
                "(J-4) Todo tipo de Depósito",
                "(L-1) Comércio",
                "(L-2) Indústria",
                "(L-3) Depósito",
                "(M-1) Túnel",
                "(M-2) Líquido ou gás inflamáveis ou combustíveis",
                "(M-3) Central de comunicação",
                "(M-4) Propriedade em transformação",
                "(M-5) Unidades de armazenamento e processamento de produtos agrícolas e insumos",
                "(M-6) Central de energia",
                "(M-7) Pátio de contêineres"
            };
            TB_Ocu.ItemsSource = ocupacao;
            // Lista de opções a ser exibida no ComboBox
            var risco = new List<string>
            {
             "Baixo",
             "Médio",
             "Alto",
            };
            TB_Ris.ItemsSource = risco;
            // Lista de opções a ser exibida no ComboBox
            var norma = new List<string>
            {
             "Decreto 20811-1983", "Decreto 38069-1993", "Decreto 46076-2001", "Decreto 56819-2011",
             "Decreto 63911-2018", "IT 43/2019", "IT 22/2019 - Tipo 1", "IT 22/2019 - Tipo 2", "IT 22/2019 - Tipo 3", "IT 22/2019 - Tipo 4", "IT 22/2019 - Tipo 5",
            };
            // The chosen norm is only written to the memorial as typed; the calculation does not
            // interpret it.
            TB_Norma.ItemsSource = norma;
            // Lista de opções a ser exibida no ComboBox
            var calHid = new List<string>
            {
             "na mangueira e no esguicho", "na válvula do hidrante",
            };
            // The first entry must stay identical to the text compared in btn_Calcular_Click. Only
            // that exact string turns on the nozzle and hose loss terms; the second entry, or any
            // other text, makes both terms 0.
            TB_SisTipo.ItemsSource = calHid;
            // Lista de opções a ser exibida no ComboBox
            var diametroHid = new List<string>
            {
             "13", "19", "25", "32", "38", "50", "63", "75", "100", "125", "150", "200", "250", "300", "350",
            };
            // One list instance backs all seven diameter boxes. The values are millimetres, parsed
            // with double.TryParse and divided by 1000 in the calculation, so 63 becomes 0.063 m.
            TB_D1Hid.ItemsSource = diametroHid;
            TB_D2Hid.ItemsSource = diametroHid;
            TB_D3Hid.ItemsSource = diametroHid;
            TB_D4Hid.ItemsSource = diametroHid;
            TB_DBiPa.ItemsSource = diametroHid;
            TB_DBiRi.ItemsSource = diametroHid;
            TB_DDT.ItemsSource = diametroHid;
            // Lista de opções a ser exibida no ComboBox
            var tipo_tubo = new List<string>
            {
             "Aço carbono", "Aço galvanizado", "Cobre",
            };
            TB_MatTubo.ItemsSource = tipo_tubo;
            // Lista de opções a ser exibida no ComboBox
            var c_tubo = new List<string>
            {
             "60", "80", "90", "95", "100", "105", "110", "120", "125", "130", "135", "140", "150",
            };
            // The chosen coefficient enters every pipe loss as ctubo raised to −1.85, so a higher
            // value gives a smaller loss.
            TB_CTubo.ItemsSource = c_tubo;
            // Lista de opções a ser exibida no ComboBox
            var d_mang = new List<string>
            {
             "25", "40", "65",
            };
            // Hose diameters in millimetres, used as D_mang in the hose loss term.
            TB_DMang.ItemsSource = d_mang;
            // Lista de opções a ser exibida no ComboBox
            var c_mang = new List<string>
            {
             "140",
            };
            // The single coefficient offered becomes C_mang in the hose loss term.
            TB_CMang.ItemsSource = c_mang;
            // Lista de opções a ser exibida no ComboBox
            var l_mang = new List<string>
            {
             "15", "30",
            };
            // Hose lengths in metres; the hose loss grows in direct proportion to the value
            // chosen.
            TB_LMang.ItemsSource = l_mang;
            // Lista de opções a ser exibida no ComboBox
            var diametroEsg = new List<string>
            {
             "13", "16", "19", "25",
            };
            // Nozzle diameters in millimetres. DEsg sets the nozzle area in the flow formula, so
            // 13 gives π × 0.013² / 4 ≈ 0.000133 m².
            TB_DEsg.ItemsSource = diametroEsg;
            // Lista de opções a ser exibida no ComboBox
            var tipoEsg = new List<string>
            {
             "Agulheta 13mm", "Agulheta 16mm", "Agulheta 19mm", "Agulheta 25mm", "Regulável DN 25", "Regulável DN 40", "Regulável DN 65",
            };
            // The nozzle type is only written to the memorial as text; the calculation uses DEsg,
            // not this choice.
            TB_TipoEsg.ItemsSource = tipoEsg;
            // Lista de opções a ser exibida no ComboBox
            var posicaoRi = new List<string>
            {
             "Elevado", "Subterrâneo", "Ao nível do solo",
            };
            TB_RiPos.ItemsSource = posicaoRi;
            // Lista de opções a ser exibida no ComboBox
            var qtdHid = new List<string>
            {
             "1", "2", "3", "4",
            };
            // The four choices match the four hydrant blocks of the calculation; QtdHidCalc is
            // parsed from this text.
            TB_QtdHid.ItemsSource = qtdHid;
        }
        //Definindo todos os parâmetros do dicionário de Salvamento
        private void SalvarDadosPreenchidos()
        {
            // Salvar o texto digitado nos campos do formulário
            _Metodos.Global.Form_End = TB_End.Text;
            // Copies the current text of the form boxes into _Metodos.Global so that
            // CarregarDadosPreenchidos can restore it when the page loads again. This list and the
            // one in CarregarDadosPreenchidos must name the same boxes. TB_VarMaxMo and
            // TB_FormatoUnidades are in neither list, so they are not carried over.
            _Metodos.Global.Form_Ocu = TB_Ocu.Text;
            _Metodos.Global.Form_Ris = TB_Ris.Text;
            _Metodos.Global.Form_RespUso = TB_RespUso.Text;
            _Metodos.Global.Form_RespTec = TB_RespTec.Text;
            _Metodos.Global.Form_CREA = TB_CREA.Text;
            _Metodos.Global.Form_SisTipo = TB_SisTipo.Text;
            _Metodos.Global.Form_Norma = TB_Norma.Text;
            _Metodos.Global.Form_D1Hid = TB_D1Hid.Text;
            _Metodos.Global.Form_D2Hid = TB_D2Hid.Text;
            _Metodos.Global.Form_D3Hid = TB_D3Hid.Text;
            _Metodos.Global.Form_D4Hid = TB_D4Hid.Text;
            _Metodos.Global.Form_DBiPa = TB_DBiPa.Text;
            _Metodos.Global.Form_DBiRi = TB_DBiRi.Text;
            _Metodos.Global.Form_DDT = TB_DDT.Text;
            _Metodos.Global.Form_MatTubo = TB_MatTubo.Text;
            _Metodos.Global.Form_CTubo = TB_CTubo.Text;
            _Metodos.Global.Form_DMang = TB_DMang.Text;
            _Metodos.Global.Form_CMang = TB_CMang.Text;
            _Metodos.Global.Form_LMang = TB_LMang.Text;
            _Metodos.Global.Form_DEsg = TB_DEsg.Text;
            _Metodos.Global.Form_TipoEsg = TB_TipoEsg.Text;
            _Metodos.Global.Form_P1Hid = TB_P1Hid.Text;
            _Metodos.Global.Form_RiVol = TB_RiVol.Text;
            _Metodos.Global.Form_RiPos = TB_RiPos.Text;
            _Metodos.Global.Form_QtdHid = TB_QtdHid.Text;
            _Metodos.Global.Form_Tag = TB_Tag.Text;

            // The instance names and the parameter names typed in the LP_ boxes are saved as well,
            // since the filter passes look elements and parameters up by these texts.
            _Metodos.Global.MemorialCalculoHidrante = TB_NomeMemorial.Text;
            _Metodos.Global.NomeHidrante = TB_NomeHidrante.Text;
            _Metodos.Global.LP_Comprimento = TB_LP_Comprimento.Text;
            _Metodos.Global.LP_PerdaDeCarga = TB_LP_PerdaDeCarga.Text;
            _Metodos.Global.LP_Nivel = TB_LP_Nivel.Text;
            _Metodos.Global.LP_ElevacaoDoNivel = TB_LP_ElevacaoDoNivel.Text;
            _Metodos.Global.LP_Elevacao = TB_LP_Elevacao.Text;
            _Metodos.Global.LP_Diametro = TB_LP_Diametro.Text;
            _Metodos.Global.LP_RaioNominal = TB_LP_RaioNominal.Text;
        }
        /// <summary>
        /// Restores each box only when the stored value is not null, so a field never saved keeps
        /// the text it has from the XAML, while an empty string saved earlier does replace it.
        /// </summary>
        private void CarregarDadosPreenchidos()
        {
            if (_Metodos.Global.Form_End != null) { TB_End.Text = _Metodos.Global.Form_End; }
            if (_Metodos.Global.Form_Ocu != null) { TB_Ocu.Text = _Metodos.Global.Form_Ocu; }
            if (_Metodos.Global.Form_Ris != null) { TB_Ris.Text = _Metodos.Global.Form_Ris; }
            if (_Metodos.Global.Form_RespUso != null) { TB_RespUso.Text = _Metodos.Global.Form_RespUso; }
            if (_Metodos.Global.Form_RespTec != null) { TB_RespTec.Text = _Metodos.Global.Form_RespTec; }
            if (_Metodos.Global.Form_CREA != null) { TB_CREA.Text = _Metodos.Global.Form_CREA; }
            if (_Metodos.Global.Form_SisTipo != null) { TB_SisTipo.Text = _Metodos.Global.Form_SisTipo; }
            if (_Metodos.Global.Form_Norma != null) { TB_Norma.Text = _Metodos.Global.Form_Norma; }
            if (_Metodos.Global.Form_D1Hid != null) { TB_D1Hid.Text = _Metodos.Global.Form_D1Hid; }
            if (_Metodos.Global.Form_D2Hid != null) { TB_D2Hid.Text = _Metodos.Global.Form_D2Hid; }
            if (_Metodos.Global.Form_D3Hid != null) { TB_D3Hid.Text = _Metodos.Global.Form_D3Hid; }
            if (_Metodos.Global.Form_D4Hid != null) { TB_D4Hid.Text = _Metodos.Global.Form_D4Hid; }
            if (_Metodos.Global.Form_DBiPa != null) { TB_DBiPa.Text = _Metodos.Global.Form_DBiPa; }
            if (_Metodos.Global.Form_DBiRi != null) { TB_DBiRi.Text = _Metodos.Global.Form_DBiRi; }
            if (_Metodos.Global.Form_DDT != null) { TB_DDT.Text = _Metodos.Global.Form_DDT; }
            if (_Metodos.Global.Form_MatTubo != null) { TB_MatTubo.Text = _Metodos.Global.Form_MatTubo; }
            if (_Metodos.Global.Form_CTubo != null) { TB_CTubo.Text = _Metodos.Global.Form_CTubo; }
            if (_Metodos.Global.Form_DMang != null) { TB_DMang.Text = _Metodos.Global.Form_DMang; }
            if (_Metodos.Global.Form_CMang != null) { TB_CMang.Text = _Metodos.Global.Form_CMang; }
            if (_Metodos.Global.Form_LMang != null) { TB_LMang.Text = _Metodos.Global.Form_LMang; }
            if (_Metodos.Global.Form_DEsg != null) { TB_DEsg.Text = _Metodos.Global.Form_DEsg; }
            if (_Metodos.Global.Form_TipoEsg != null) { TB_TipoEsg.Text = _Metodos.Global.Form_TipoEsg; }
            if (_Metodos.Global.Form_P1Hid != null) { TB_P1Hid.Text = _Metodos.Global.Form_P1Hid; }
            if (_Metodos.Global.Form_RiVol != null) { TB_RiVol.Text = _Metodos.Global.Form_RiVol; }
            if (_Metodos.Global.Form_RiPos != null) { TB_RiPos.Text = _Metodos.Global.Form_RiPos; }
            if (_Metodos.Global.Form_QtdHid != null) { TB_QtdHid.Text = _Metodos.Global.Form_QtdHid; }
            if (_Metodos.Global.Form_Tag != null) { TB_Tag.Text = _Metodos.Global.Form_Tag; }

            if (_Metodos.Global.MemorialCalculoHidrante != null) { TB_NomeMemorial.Text = _Metodos.Global.MemorialCalculoHidrante; }
            if (_Metodos.Global.NomeHidrante != null) { TB_NomeHidrante.Text = _Metodos.Global.NomeHidrante; }
            if (_Metodos.Global.LP_Comprimento != null) { TB_LP_Comprimento.Text = _Metodos.Global.LP_Comprimento; }
            if (_Metodos.Global.LP_PerdaDeCarga != null) { TB_LP_PerdaDeCarga.Text = _Metodos.Global.LP_PerdaDeCarga; }
            if (_Metodos.Global.LP_Nivel != null) { TB_LP_Nivel.Text = _Metodos.Global.LP_Nivel; }
            if (_Metodos.Global.LP_ElevacaoDoNivel != null) { TB_LP_ElevacaoDoNivel.Text = _Metodos.Global.LP_ElevacaoDoNivel; }
            if (_Metodos.Global.LP_Elevacao != null) { TB_LP_Elevacao.Text = _Metodos.Global.LP_Elevacao; }
            if (_Metodos.Global.LP_Diametro != null) { TB_LP_Diametro.Text = _Metodos.Global.LP_Diametro; }
            if (_Metodos.Global.LP_RaioNominal != null) { TB_LP_RaioNominal.Text = _Metodos.Global.LP_RaioNominal; }
        }
        /// <summary>
        /// Returns the family instances whose Name equals the given text exactly, using
        /// case-sensitive ordinal string comparison. The class filter runs in Revit, but the name
        /// test is a LINQ Where that is evaluated lazily. The document is therefore scanned only
        /// when the caller enumerates the result.
        /// </summary>
        private IEnumerable<Autodesk.Revit.DB.Element> SelectFamilyInstance(string FamilyInstance)
        {
            var filterFams = new ElementClassFilter(typeof(FamilyInstance));
            var collector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            collector.WherePasses(filterFams);
            var instanceFams = collector.Where(element => element.Name == FamilyInstance);
            return instanceFams;
        }
        /// <summary>
        /// Builds a filter that keeps elements whose string value of BIP contains Trecho. Because
        /// it tests containment, a stretch text also matches any longer value that includes it: for
        /// example "H1" would match both "H1" and "H10".
        /// </summary>
        private Autodesk.Revit.DB.ElementParameterFilter ElementParameterFilter(BuiltInParameter BIP, string Trecho)
        {
            ElementId BIP_Param = new ElementId(BIP);
            ParameterValueProvider Param_VP = new ParameterValueProvider(BIP_Param);
            FilterStringRuleEvaluator Evaluator = new FilterStringContains();
            FilterRule TypeMech_FltRule = new FilterStringRule(Param_VP, Evaluator, Trecho);
            return new ElementParameterFilter(TypeMech_FltRule);
        }
        /// <summary>
        /// Collects elements of category BIC whose BIP contains Trecho and sums their loss
        /// parameter into PdC_*_OPA for index Matriz. For hydrants 1 to 4 it keeps their Mark as
        /// the tag, and for indices 1 to 4 and 8 to 10 it resolves an absolute elevation. Parameter
        /// names come from the TB_LP_ boxes. Index 7 has no case in any switch, so for it the pass
        /// only adds ids to idsInstancias.
        /// </summary>
        private void ElementParameterFilter_OMEA(int Matriz, string Trecho, BuiltInParameter BIP, BuiltInCategory BIC)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            ElementCategoryFilter Cat = new ElementCategoryFilter(BIC);
            IList<Element> elements = collector
            .WherePasses(Cat)
            .WherePasses(ElementParameterFilter(BIP, Trecho))
            .ToElements();

            // The total for this index is zeroed here so each call starts from 0 even if
            // btn_Calcular_Click had not reset it; indices 7 to 10 have no loss total.
            switch (Matriz)
            {
                case 1: PdC_1Hid_OPA = 0; break;
                case 2: PdC_2Hid_OPA = 0; break;
                case 3: PdC_3Hid_OPA = 0; break;
                case 4: PdC_4Hid_OPA = 0; break;
                case 5: PdC_BiPa_OPA = 0; break;
                case 6: PdC_BiRi_OPA = 0; break;
            }
            foreach (FamilyInstance element in elements)
            {
                // The three parameter names are read from the form for each element; a name the
                // element lacks gives null.
                Parameter PrmPerdaDeCarga = element.LookupParameter(TB_LP_PerdaDeCarga.Text);
                Parameter PrmNiveis = element.LookupParameter(TB_LP_Nivel.Text);
                Parameter PrmElev_Niveis = element.LookupParameter(TB_LP_ElevacaoDoNivel.Text);
                // An element without a value for the loss parameter is logged in idsInstancias and
                // skipped entirely, so it contributes neither loss nor elevation.
                if (PrmPerdaDeCarga != null && PrmPerdaDeCarga.HasValue)
                {
                    // The Parameter object for Mark is kept, not its text. Its value is read only
                    // when results are written, so the memorial shows the Mark as it is at that
                    // moment. With several matches, the last element processed supplies the tag.
                    Parameter ValueHid_T = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    switch (Matriz)
                    {
                        // Loss values are read in Revit internal length units (feet) and converted
                        // to metres: 3.28084 ft adds 1.0 m.
                        case 1: P_Tag1Hid = ValueHid_T; PdC_1Hid_OPA += UnitUtils.ConvertFromInternalUnits(PrmPerdaDeCarga.AsDouble(), UnitTypeId.Meters); break;
                        case 2: P_Tag2Hid = ValueHid_T; PdC_2Hid_OPA += UnitUtils.ConvertFromInternalUnits(PrmPerdaDeCarga.AsDouble(), UnitTypeId.Meters); break;
                        case 3: P_Tag3Hid = ValueHid_T; PdC_3Hid_OPA += UnitUtils.ConvertFromInternalUnits(PrmPerdaDeCarga.AsDouble(), UnitTypeId.Meters); break;
                        case 4: P_Tag4Hid = ValueHid_T; PdC_4Hid_OPA += UnitUtils.ConvertFromInternalUnits(PrmPerdaDeCarga.AsDouble(), UnitTypeId.Meters); break;
                        case 5: PdC_BiPa_OPA += UnitUtils.ConvertFromInternalUnits(PrmPerdaDeCarga.AsDouble(), UnitTypeId.Meters); break;
                        case 6: PdC_BiRi_OPA += UnitUtils.ConvertFromInternalUnits(PrmPerdaDeCarga.AsDouble(), UnitTypeId.Meters); break;
                    }
                }
                else
                {
                    // Armazena o ID da instância em uma lista
                    idsInstancias.Add(element.Id.ToString());
                    continue;
                }
                // The full level list is gathered again for every element that passed the loss
                // check, although it does not change during the call.
                List<Element> levelList = new List<Element>();
                FilteredElementCollector LevelNameList = new FilteredElementCollector(_Metodos.RevitDB_Document);
                levelList.AddRange(LevelNameList.OfClass(typeof(Level)).ToElements());
                // Only the elevation of this element's own level is used below.
                Parameter ElevacaoNivel = null;
                if (PrmNiveis != null && PrmNiveis.HasValue)
                {
                    foreach (Element level in levelList)
                    {
                        string levelName = level.Name;
                        // A level is matched by name against the displayed value of the element's
                        // level parameter. The first level with that name is used and the search
                        // stops there.
                        if (levelName == PrmNiveis.AsValueString())
                        {
                            ElevacaoNivel = level.LookupParameter(TB_LP_Elevacao.Text);
                            if (ElevacaoNivel != null)
                            {
                                // Only indices 1 to 4 and 8 to 10 keep the level parameter. For
                                // indices 5 to 7 the level is found but not stored, and the
                                // elevation step below has no case for them either.
                                switch (Matriz)
                                {
                                    case 1: Elevacao_1Hid = ElevacaoNivel; break;
                                    case 2: Elevacao_2Hid = ElevacaoNivel; break;
                                    case 3: Elevacao_3Hid = ElevacaoNivel; break;
                                    case 4: Elevacao_4Hid = ElevacaoNivel; break;
                                    case 8: Elevacao_PA = ElevacaoNivel; break;
                                    case 9: Elevacao_BI = ElevacaoNivel; break;
                                    case 10: Elevacao_RI = ElevacaoNivel; break;
                                }
                            }
                            else
                            {
                                // If the level lacks the elevation parameter, its id is logged and
                                // this element's elevation is not computed.
                                // Armazena o ID da instância em uma lista
                                idsInstancias.Add(level.Id.ToString());
                                break;
                            }
                            break;
                        }
                    }
                }
                // ValueHid_E is the element's offset from its level plus the level's elevation,
                // both read in internal units and converted once. For example, an offset of 1.0 ft
                // on a level at 9.0 ft gives 10.0 ft, about 3.048 m.
                double ValueHid_E = 0;
                // The elevation is computed only when the element has the offset parameter with a
                // value and its level was found with the elevation parameter. Otherwise the
                // SumElevacao_ field keeps its earlier value, which btn_Calcular_Click zeroes
                // before the passes.
                if (PrmElev_Niveis != null && PrmElev_Niveis.HasValue && ElevacaoNivel != null)
                {
                    double ValueElv = PrmElev_Niveis.AsDouble();
                    switch (Matriz)
                    {
                        // Elevacao_1Hid was set just above from this element's level.
                        case 1: ValueHid_E = ValueElv + Elevacao_1Hid.AsDouble(); SumElevacao_1Hid = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                        case 2: ValueHid_E = ValueElv + Elevacao_2Hid.AsDouble(); SumElevacao_2Hid = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                        case 3: ValueHid_E = ValueElv + Elevacao_3Hid.AsDouble(); SumElevacao_3Hid = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                        case 4: ValueHid_E = ValueElv + Elevacao_4Hid.AsDouble(); SumElevacao_4Hid = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                        case 8: ValueHid_E = ValueElv + Elevacao_PA.AsDouble(); SumElevacao_PA = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                        case 9: ValueHid_E = ValueElv + Elevacao_BI.AsDouble(); SumElevacao_BI = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                        case 10: ValueHid_E = ValueElv + Elevacao_RI.AsDouble(); SumElevacao_RI = UnitUtils.ConvertFromInternalUnits(ValueHid_E, UnitTypeId.Meters); break;
                    }
                }
            }
        }
        /// <summary>
        /// Collects pipes of category BIC whose BIP contains Trecho and adds their length, from the
        /// parameter named in TB_LP_Comprimento, into SPC_ for index Matriz in metres. It also sets
        /// each pipe's diameter parameter, named in TB_LP_Diametro, from the form diameter for that
        /// index. Index 7 only writes diameters and has no length total.
        /// </summary>
        private void ElementParameterFilter_OPC(int Matriz, string Trecho, BuiltInParameter BIP, BuiltInCategory BIC)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            ElementCategoryFilter Cat = new ElementCategoryFilter(BIC);
            IList<Element> elements = collector
           .WherePasses(Cat)
           .WherePasses(ElementParameterFilter(BIP, Trecho))
           .ToElements();
            // Zeroing here makes each call's total independent of earlier calls for the same
            // index.
            switch (Matriz)
            {
                case 1: SPC_1Hid = 0; break;
                case 2: SPC_2Hid = 0; break;
                case 3: SPC_3Hid = 0; break;
                case 4: SPC_4Hid = 0; break;
                case 5: SPC_BiPa = 0; break;
                case 6: SPC_BiRi = 0; break;
            }
            foreach (Pipe element in elements)
            {
                // A pipe without the length parameter counts as 0 rather than stopping the sum.
                // For example, two pipes of 10 ft each add 20 ft, about 6.096 m.
                double SPCM = element.LookupParameter(TB_LP_Comprimento.Text)?.AsDouble() ?? 0;
                switch (Matriz)
                {
                    case 1: SPC_1Hid += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 2: SPC_2Hid += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 3: SPC_3Hid += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 4: SPC_4Hid += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 5: SPC_BiPa += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 6: SPC_BiRi += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                }
                // Writing the diameter changes the model. Each pipe gets its own transaction, so a
                // failure on one pipe is shown and rolled back while the other pipes keep their
                // new diameter.
                Parameter Parametro_Pipe_Diametro = element.LookupParameter(TB_LP_Diametro.Text);
                if (Parametro_Pipe_Diametro != null)
                {
                    using (Transaction t_diametro = new Transaction(_Metodos.RevitDB_Document, "LookupParameter"))
                    {
                        double diametro = 0;
                        switch (Matriz)
                        {
                            // The form value in millimetres becomes metres here and internal units
                            // on the conversion line below: 63 mm becomes 0.063 m, about 0.2067
                            // ft.
                            case 1: diametro = D1Hid / 1000; break;
                            case 2: diametro = D2Hid / 1000; break;
                            case 3: diametro = D3Hid / 1000; break;
                            case 4: diametro = D4Hid / 1000; break;
                            case 5: diametro = DBiPa / 1000; break;
                            case 6: diametro = DBiRi / 1000; break;
                            case 7: diametro = DDT / 1000; break;
                        }
                        CTIU = UnitUtils.ConvertToInternalUnits(diametro, UnitTypeId.Meters);
                        try
                        {
                            t_diametro.Start();
                            Parametro_Pipe_Diametro.Set(CTIU);
                            t_diametro.Commit();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error ElementParameterFilter_OPC: " + ex.Message);
                            t_diametro.RollBack();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works like ElementParameterFilter_OPC but for fittings. It sums their loss parameter,
        /// named in TB_LP_PerdaDeCarga, into PdC_*_OPF in metres. It writes half of the form
        /// diameter into the parameter named in TB_LP_RaioNominal. A fitting without the loss
        /// parameter counts as 0 here, unlike the OMEA pass, which logs and skips such elements.
        /// </summary>
        private void ElementParameterFilter_OPF(int Matriz, string Trecho, BuiltInParameter BIP, BuiltInCategory BIC)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            ElementCategoryFilter Cat = new ElementCategoryFilter(BIC);
            IList<Element> elements = collector
           .WherePasses(Cat)
           .WherePasses(ElementParameterFilter(BIP, Trecho))
           .ToElements();
            switch (Matriz)
            {
                case 1: PdC_1Hid_OPF = 0; break;
                case 2: PdC_2Hid_OPF = 0; break;
                case 3: PdC_3Hid_OPF = 0; break;
                case 4: PdC_4Hid_OPF = 0; break;
                case 5: PdC_BiPa_OPF = 0; break;
                case 6: PdC_BiRi_OPF = 0; break;
            }
            foreach (FamilyInstance element in elements)
            {
                // Uses the same loss parameter name as the OMEA pass; for example, 0.5 ft of loss
                // adds about 0.152 m.
                double SPCM = element.LookupParameter(TB_LP_PerdaDeCarga.Text)?.AsDouble() ?? 0;
                switch (Matriz)
                {
                    case 1: PdC_1Hid_OPF += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 2: PdC_2Hid_OPF += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 3: PdC_3Hid_OPF += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 4: PdC_4Hid_OPF += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 5: PdC_BiPa_OPF += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                    case 6: PdC_BiRi_OPF += UnitUtils.ConvertFromInternalUnits(SPCM, UnitTypeId.Meters); break;
                }
                // Each fitting is written in its own transaction, so one failure rolls back only
                // that fitting's radius.
                Parameter Parametro_Pipe_Diametro = element.LookupParameter(TB_LP_RaioNominal.Text);
                if (Parametro_Pipe_Diametro != null)
                {
                    using (Transaction t_diametro = new Transaction(_Metodos.RevitDB_Document, "LookupParameter"))
                    {
                        double raio = 0;
                        switch (Matriz)
                        {
                            // The radius is half the diameter in metres: 63 mm gives 0.0315 m,
                            // about 0.1033 ft after conversion.
                            case 1: raio = D1Hid / 1000 / 2; break;
                            case 2: raio = D2Hid / 1000 / 2; break;
                            case 3: raio = D3Hid / 1000 / 2; break;
                            case 4: raio = D4Hid / 1000 / 2; break;
                            case 5: raio = DBiPa / 1000 / 2; break;
                            case 6: raio = DBiRi / 1000 / 2; break;
                            case 7: raio = DDT / 1000 / 2; break;
                        }
                        CTIU = UnitUtils.ConvertToInternalUnits(raio, UnitTypeId.Meters);
                        try
                        {
                            t_diametro.Start();
                            Parametro_Pipe_Diametro.Set(CTIU);
                            t_diametro.Commit();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error ElementParameterFilter_OPF: " + ex.Message);
                            t_diametro.RollBack();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the equipment, pipe and fitting passes for hydrant number qtdHidraulicos when that
        /// number is within QtdHidCalc, and otherwise zeroes that hydrant's totals. In the first
        /// branch the passes write the same fields directly, so the ref parameters are only
        /// assigned in the else branch.
        /// </summary>
        private void ProcessarFiltrosHidraulicos(string parametro, int qtdHidraulicos, ref double spcHid, ref double sumElevacaoHid, ref double pdCHid_OPA, ref double pdCHid_OPF)
        {
            if (QtdHidCalc >= qtdHidraulicos)
            {
                // Hydrants are matched through instance comments, and all three passes use the
                // same stretch text. Equipment, pipes and fittings of one hydrant are gathered
                // together only when each has that text in its comments.
                ElementParameterFilter_OMEA(qtdHidraulicos, parametro, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInCategory.OST_MechanicalEquipment);
                ElementParameterFilter_OPC(qtdHidraulicos, parametro, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInCategory.OST_PipeCurves);
                ElementParameterFilter_OPF(qtdHidraulicos, parametro, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInCategory.OST_PipeFitting);
            }
            else //Caso o hidrante não entre no cálculo (VARIÁVEL = 0)
            {
                // A hydrant beyond QtdHidCalc gets 0 length, elevation and losses, and no
                // diameters are written to its pipes or fittings. For example, with QtdHidCalc 2
                // the calls for hydrants 3 and 4 take this branch.
                spcHid = 0;
                sumElevacaoHid = 0;
                pdCHid_OPA = 0;
                pdCHid_OPF = 0;
            }
        }
        /// <summary>
        /// Always runs the three passes for indices 5 to 7, matching on instance comments, with the
        /// equipment pass searching pipe accessories. For index 7 only the pipe diameters and
        /// fitting radii are written.
        /// </summary>
        private void ProcessarFiltrosPipe(string parametro, int index)
        {
            ElementParameterFilter_OMEA(index, parametro, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInCategory.OST_PipeAccessory);
            ElementParameterFilter_OPC(index, parametro, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInCategory.OST_PipeCurves);
            ElementParameterFilter_OPF(index, parametro, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, BuiltInCategory.OST_PipeFitting);
        }
        /// <summary>
        /// Runs only the OMEA pass. It is used for indices 8 to 10, which match on the given
        /// built-in parameter and produce only an elevation, since those indices have no loss
        /// total.
        /// </summary>
        private void ProcessarFiltrosOutros(string parametro, int index, BuiltInParameter parametroBuiltIn, BuiltInCategory categoria)
        {
            ElementParameterFilter_OMEA(index, parametro, parametroBuiltIn, categoria);
        }
        /// <summary>
        /// Validates the form, then clears and recomputes the memorial. The checks form one else-if
        /// chain, so only the first failing box gets focus and a message, and nothing is
        /// calculated. Text boxes are compared with their placeholder, and numeric boxes must also
        /// parse under the current culture. After validation the steps fill and read shared fields,
        /// so their order has to be kept.
        /// </summary>
        private void btn_Calcular_Click(object sender, RoutedEventArgs e)
        {
            //Caso a caixa TB_End esteja vazia
            if (TB_End.Text == "Digite o endereço!")
            {
                TB_End.Focus();
                TB_End.SelectAll();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_Ocu
            else if (TB_Ocu.Text == "Selecione a ocução da edificação!")
            {
                TB_Ocu.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_respUso
            else if (TB_RespUso.Text == "Digite o nome do responsável pelo uso!")
            {
                TB_RespUso.Focus();
                TB_RespUso.SelectAll();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_respTec
            else if (TB_RespTec.Text == "Digite o nome do responsável técnico!")
            {
                TB_RespTec.Focus();
                TB_RespTec.SelectAll();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_CREA
            else if (TB_CREA.Text == "Digite o registro profissional!")
            {
                TB_CREA.Focus();
                TB_CREA.SelectAll();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_Ris
            else if (TB_Ris.Text == "Selecione o risco da edificação!")
            {
                TB_Ris.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_Norma
            else if (TB_Norma.Text == "Selecione a norma adotada!")
            {
                TB_Norma.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_SisTipo
            else if (TB_SisTipo.Text == "Perda de carga!")
            {
                TB_SisTipo.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_D1Hid
            else if (!double.TryParse(TB_D1Hid.Text, out _) || TB_D1Hid.Text == "Ø 1º HID (mm)")
            {
                TB_D1Hid.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_D2Hid
            else if (!double.TryParse(TB_D2Hid.Text, out _) || TB_D2Hid.Text == "Ø 2º HID (mm)")
            {
                TB_D2Hid.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_D3Hid
            else if (!double.TryParse(TB_D3Hid.Text, out _) || TB_D3Hid.Text == "Ø 3º HID (mm)")
            {
                TB_D3Hid.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_D4Hid
            else if (!double.TryParse(TB_D4Hid.Text, out _) || TB_D4Hid.Text == "Ø 4º HID (mm)")
            {
                TB_D4Hid.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_DBiPa
            else if (!double.TryParse(TB_DBiPa.Text, out _) || TB_DBiPa.Text == "Ø BiPa (mm)")
            {
                TB_DBiPa.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_DBiRi
            else if (!double.TryParse(TB_DBiRi.Text, out _) || TB_DBiRi.Text == "Ø BiRi (mm)")
            {
                TB_DBiRi.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_DDT
            else if (!double.TryParse(TB_DDT.Text, out _) || TB_DDT.Text == "Ø Outros (mm)")
            {
                TB_DDT.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_MatTubo
            else if (TB_MatTubo.Text == "Material")
            {
                TB_MatTubo.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_CTubo
            else if (!double.TryParse(TB_CTubo.Text, out _) || TB_CTubo.Text == "Coeficiente C")
            {
                TB_CTubo.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_DMang
            else if (!double.TryParse(TB_DMang.Text, out _) || TB_DMang.Text == "Diâmetro (mm)")
            {
                TB_DMang.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_CMang
            else if (!double.TryParse(TB_CMang.Text, out _) || TB_CMang.Text == "Coeficiente C")
            {
                TB_CMang.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_LMang
            else if (!double.TryParse(TB_LMang.Text, out _) || TB_LMang.Text == "Comprimento (m)")
            {
                TB_LMang.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_DEsg
            else if (!double.TryParse(TB_DEsg.Text, out _) || TB_DEsg.Text == "Diâmetro (mm)")
            {
                TB_DEsg.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_TipoEsg
            else if (TB_TipoEsg.Text == "Selecione o tipo")
            {
                TB_TipoEsg.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_RiVol
            else if (!double.TryParse(TB_RiVol.Text, out _) || TB_RiVol.Text == "Digite o volume (m³)")
            {
                TB_RiVol.Focus();
                TB_RiVol.SelectAll();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_RiPos
            else if (TB_RiPos.Text == "Posição")
            {
                TB_RiPos.Focus();
                LblMensagem.Content = "Informe!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_P1Hid
            else if (!double.TryParse(TB_P1Hid.Text, out _) || TB_P1Hid.Text == "Pressão (m.c.a.)")
            {
                TB_P1Hid.Focus();
                TB_P1Hid.SelectAll();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_QtdHid
            else if (!int.TryParse(TB_QtdHid.Text, out _) || TB_QtdHid.Text == "QTD simultânea")
            {
                // int.TryParse accepts any integer, not only the listed 1 to 4. Later guards treat
                // values above 4 like 4, and values below 1 zero every hydrant's gathered totals.
                TB_QtdHid.Focus();
                LblMensagem.Content = "Informe um valor numérico válido!";
            }
            //Caso a verificação falhe, exibe o erro na TextBox TB_Tag
            else if (TB_Tag.Text == "Digite a TAG!")
            {
                TB_Tag.Focus();
                TB_Tag.SelectAll();
                LblMensagem.Content = "Informe!";
            }
            else
            {
                // All shared totals are zeroed before the passes. The passes reset only the
                // indices they own, and elevations are assigned only when found, so without this a
                // value from the previous calculation could remain.
                SumElevacao_1Hid = 0;
                SumElevacao_2Hid = 0;
                SumElevacao_3Hid = 0;
                SumElevacao_4Hid = 0;
                SumElevacao_PA = 0;
                SumElevacao_BI = 0;
                SumElevacao_RI = 0;

                SPC_1Hid = 0;
                SPC_2Hid = 0;
                SPC_3Hid = 0;
                SPC_4Hid = 0;
                SPC_BiPa = 0;
                SPC_BiRi = 0;

                PdC_1Hid_OPA = 0;
                PdC_2Hid_OPA = 0;
                PdC_3Hid_OPA = 0;
                PdC_4Hid_OPA = 0;
                PdC_BiPa_OPA = 0;
                PdC_BiRi_OPA = 0;

                PdC_1Hid_OPF = 0;
                PdC_2Hid_OPF = 0;
                PdC_3Hid_OPF = 0;
                PdC_4Hid_OPF = 0;
                PdC_BiPa_OPF = 0;
                PdC_BiRi_OPF = 0;

                CTIU = 0;
                // Emptied so that the ids shown afterwards come from this run only.
                idsInstancias.Clear();

                // The memorial parameters are bound and then cleared in their own committed
                // transaction, before any tag or result is written.
                CarregarParametros();
                LimparParametros();
                // Every instance whose Name equals TB_NomeHidrante gets a new Mark: TB_Tag plus
                // its position in enumeration order. With the tag "Hid", the marks become "Hid1",
                // "Hid2" and so on. The count is what is later written as QtdHid.
                List<FamilyInstance> listFamilyInstance = SelectFamilyInstance(TB_NomeHidrante.Text).Cast<FamilyInstance>().ToList();
                int count = listFamilyInstance.Count();
                if (count > 0)
                {
                    int indexTag = 0;
                    foreach (var tag in listFamilyInstance)
                    {
                        // A failure on one instance, such as a missing Mark parameter, is shown
                        // and rolled back for that instance only. Numbering still advances,
                        // because indexTag is incremented before the transaction.
                        Parameter ValueHid_T = tag.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        indexTag++;
                        using (Transaction t_TAG = new Transaction(_Metodos.RevitDB_Document, "T_CountHid"))
                        {
                            try
                            {
                                t_TAG.Start();
                                // Defina aqui o valor que deseja adicionar ao parâmetro
                                ValueHid_T.Set(TB_Tag.Text + indexTag.ToString());
                                t_TAG.Commit();
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error QtdHidCalc: " + ex.Message);
                                t_TAG.RollBack();
                            }
                        }
                    }
                }
                // This conversion succeeds because validation already required TB_QtdHid to parse
                // as an int. The value must be in place before ProcessarFiltrosHidraulicos reads
                // it.
                QtdHidCalc = Convert.ToInt32(TB_QtdHid.Text);
                // The diameters are parsed after validation, so they hold the typed millimetres.
                // They have to be set before the passes, which write them into pipes and fittings.
                double.TryParse(TB_D1Hid.Text, out D1Hid);
                double.TryParse(TB_D2Hid.Text, out D2Hid);
                double.TryParse(TB_D3Hid.Text, out D3Hid);
                double.TryParse(TB_D4Hid.Text, out D4Hid);
                double.TryParse(TB_DBiPa.Text, out DBiPa);
                double.TryParse(TB_DBiRi.Text, out DBiRi);
                double.TryParse(TB_DDT.Text, out DDT);
                double.TryParse(TB_VarMaxMo.Text, out VarMaxMo);
                progressBar.Value = 5;

                // Hydrants 1 to 4 are processed in order, each with its stretch text from
                // _Metodos.Global; each call fills the SPC_, PdC_ and SumElevacao_ fields of its
                // index.
                ProcessarFiltrosHidraulicos(_Metodos.Global.PHid, 1, ref SPC_1Hid, ref SumElevacao_1Hid, ref PdC_1Hid_OPA, ref PdC_1Hid_OPF);
                ProcessarFiltrosHidraulicos(_Metodos.Global.SHid, 2, ref SPC_2Hid, ref SumElevacao_2Hid, ref PdC_2Hid_OPA, ref PdC_2Hid_OPF);
                ProcessarFiltrosHidraulicos(_Metodos.Global.THid, 3, ref SPC_3Hid, ref SumElevacao_3Hid, ref PdC_3Hid_OPA, ref PdC_3Hid_OPF);
                ProcessarFiltrosHidraulicos(_Metodos.Global.QHid, 4, ref SPC_4Hid, ref SumElevacao_4Hid, ref PdC_4Hid_OPA, ref PdC_4Hid_OPF);
                // BiPa and BiRi fill indices 5 and 6; the stretch text for index 7 only drives the
                // diameter writes.
                ProcessarFiltrosPipe(_Metodos.Global.BiPa, 5);
                ProcessarFiltrosPipe(_Metodos.Global.BiRi, 6);
                ProcessarFiltrosPipe(_Metodos.Global.TrechoDT, 7);

                // These three calls match on Mark instead of comments: index 8 among fittings, and
                // indices 9 and 10 among mechanical equipment. They supply only the elevations
                // used in the differences below.
                ProcessarFiltrosOutros(_Metodos.Global.PA, 8, BuiltInParameter.ALL_MODEL_MARK, BuiltInCategory.OST_PipeFitting);
                ProcessarFiltrosOutros(_Metodos.Global.BI, 9, BuiltInParameter.ALL_MODEL_MARK, BuiltInCategory.OST_MechanicalEquipment);
                ProcessarFiltrosOutros(_Metodos.Global.RI, 10, BuiltInParameter.ALL_MODEL_MARK, BuiltInCategory.OST_MechanicalEquipment);

                // Both branches give SumElevacao_1Hid − SumElevacao_PA. With PA at 2.0 m and the
                // first hydrant at 5.0 m, the second branch gives 3.0. With PA at 5.0 and the
                // hydrant at 2.0, the first gives (5 − 2) × (−1) = −3.0. The final 0 is reached
                // only when neither comparison holds, as with NaN.
                double ELEVACAO_PA1 = SumElevacao_PA >= SumElevacao_1Hid ? (SumElevacao_PA - SumElevacao_1Hid) * (-1) : (SumElevacao_PA <= SumElevacao_1Hid ? SumElevacao_1Hid - SumElevacao_PA : 0);
                double ELEVACAO_PA2 = SumElevacao_PA >= SumElevacao_2Hid ? (SumElevacao_PA - SumElevacao_2Hid) * (-1) : (SumElevacao_PA <= SumElevacao_2Hid ? SumElevacao_2Hid - SumElevacao_PA : 0);
                // For hydrants beyond QtdHidCalc the difference is forced to 0; it would otherwise
                // be −PA, since their elevation was zeroed.
                if (QtdHidCalc < 2) ELEVACAO_PA2 = 0;
                double ELEVACAO_PA3 = SumElevacao_PA >= SumElevacao_3Hid ? (SumElevacao_PA - SumElevacao_3Hid) * (-1) : (SumElevacao_PA <= SumElevacao_3Hid ? SumElevacao_3Hid - SumElevacao_PA : 0);
                if (QtdHidCalc < 3) ELEVACAO_PA3 = 0;
                double ELEVACAO_PA4 = SumElevacao_PA >= SumElevacao_4Hid ? (SumElevacao_PA - SumElevacao_4Hid) * (-1) : (SumElevacao_PA <= SumElevacao_4Hid ? SumElevacao_4Hid - SumElevacao_PA : 0);
                if (QtdHidCalc < 4) ELEVACAO_PA4 = 0;
                // A fixed 0.16 is added to the BI elevation on every calculation, before both
                // differences that use it.
                SumElevacao_BI += 0.16;
                // Both branches give SumElevacao_PA − SumElevacao_BI after the offset: PA at 3.0
                // and BI at 0.84 + 0.16 = 1.0 give 2.0.
                double ELEVACAO_BIPA = SumElevacao_BI >= SumElevacao_PA ? (SumElevacao_BI - SumElevacao_PA) * (-1) : (SumElevacao_BI <= SumElevacao_PA ? SumElevacao_PA - SumElevacao_BI : 0);
                // Positive when BI is above RI.
                double ELEVACAO_BIRI = SumElevacao_RI >= SumElevacao_BI ? (SumElevacao_RI - SumElevacao_BI) * (-1) : (SumElevacao_RI <= SumElevacao_BI ? SumElevacao_BI - SumElevacao_RI : 0);
                progressBar.Value = 60;
                // These boxes already passed validation, so each TryParse fills its variable.
                // P1Hid is in metres of water column, DEsg and D_mang are in millimetres, and
                // L_mang is in metres.
                double.TryParse(TB_P1Hid.Text, out double P1Hid);
                double.TryParse(TB_DEsg.Text, out double DEsg);
                double.TryParse(TB_CMang.Text, out double C_mang);
                double.TryParse(TB_DMang.Text, out double D_mang);
                double.TryParse(TB_LMang.Text, out double L_mang);
                double.TryParse(TB_CTubo.Text, out double ctubo);
                //Comprimento real de todos os equipamentos que estão dentro de um sistema
                double SPCI1 = SPC_1Hid + PdC_1Hid_OPA + PdC_1Hid_OPF;
                // For example, 18.0 m of pipe plus 1.5 m from equipment and 0.5 m from fittings
                // gives SPCI1 = 20.0 m.
                double SPCI2 = SPC_2Hid + PdC_2Hid_OPA + PdC_2Hid_OPF;
                double SPCI3 = SPC_3Hid + PdC_3Hid_OPA + PdC_3Hid_OPF;
                double SPCI4 = SPC_4Hid + PdC_4Hid_OPA + PdC_4Hid_OPF;
                double SPCIBiPa = SPC_BiPa + PdC_BiPa_OPA + PdC_BiPa_OPF;
                double SPCIRiBi = SPC_BiRi + PdC_BiRi_OPA + PdC_BiRi_OPF;
                // The nested guards zero the totals of hydrants outside the calculation.
                // QtdHidCalc 2 keeps SPCI1 and SPCI2 and zeroes SPCI3 and SPCI4.
                if (QtdHidCalc < 2)
                {
                    SPCI2 = 0;
                    SPCI3 = 0;
                    SPCI4 = 0;
                }
                if (QtdHidCalc < 3)
                {
                    SPCI3 = 0;
                    SPCI4 = 0;
                }
                if (QtdHidCalc < 4)
                {
                    SPCI4 = 0;
                }

                // Flow in L/min from nozzle area times √(2gP), where 60000 converts m³/s to L/min
                // (1000 L per m³, 60 s per min). With DEsg 13 and P1Hid 6: 0.000133 × √117.72 ≈
                // 0.000133 × 10.85 ≈ 0.00144 m³/s, so Q1Hid ≈ 86.4.
                double Q1Hid = Math.PI * Math.Pow(DEsg / 1000, 2) / 4 * Math.Sqrt(2 * 9.81 * P1Hid) * 60000;
                // Q/60000 divided by the nozzle area is the jet velocity, so this is 0.1 × v² / (2
                // × 9.8). With P1Hid 6, v² = 117.72 and the term is ≈ 0.60. It is 0 unless
                // TB_SisTipo holds the exact first option.
                double Hf1SISTIPO = TB_SisTipo.Text == "na mangueira e no esguicho" ? 0.1 * Math.Pow((Q1Hid / 60000) / (Math.PI * Math.Pow((DEsg / 1000), 2) / 4), 2) / (2 * 9.8) : 0;
                // Hazen-Williams loss over the whole hose: 10.643 × Q^1.85 × C^−1.85 × D^−4.87 ×
                // L, with Q in m³/s and D in metres. For Q 0.00144, C 140, D 0.04 and L 30, it
                // gives ≈ 1.22. It is 0 under the same text condition as the term above.
                double Jm_1Hid = TB_SisTipo.Text == "na mangueira e no esguicho" ? 10.643 * Math.Pow((Q1Hid / 60000), 1.85) * Math.Pow(C_mang, -1.85) * Math.Pow((D_mang / 1000), -4.87) * L_mang : 0;
                // Same Hazen-Williams form, but per metre of pipe, using ctubo and D1Hid. For Q
                // 0.00144, ctubo 120 and D1Hid 63 mm, it gives ≈ 0.0059 per metre.
                double Je_1Hid = 10.643 * Math.Pow((Q1Hid / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((D1Hid / 1000), -4.87);
                // Total pipe loss for the first hydrant; 20.0 m of total length at 0.0059 per
                // metre gives ≈ 0.118.
                double Jt_1Hid = SPCI1 * Je_1Hid;
                //Calcula a pressão real do sistema
                double Mo1Hid = ELEVACAO_PA1 + P1Hid + Hf1SISTIPO + Jm_1Hid + Jt_1Hid;
                //Resolver por meio de tentativa e erro a vazão e pressão dos demais hidrantes, face a Q1 e P1 já obtidas em função de Qadotada
                double TempoM = P1Hid;
                // Mo1Hid adds the elevation difference, P1Hid and the three losses; for example,
                // 3.0 + 6 + 0.60 + 1.22 + 0.118 ≈ 10.94. The loop searches a nozzle pressure for
                // hydrant 2 whose Mo2Hid lies within VarMaxMo of Mo1Hid. It runs once when
                // QtdHidCalc is below 2, and it stops after 100 passes at most, keeping the last
                // trial.
                int iterationCount_M = 0;
                double Q2Hid, P2Hid, Hf2SISTIPO, Jm_2Hid, Je_2Hid, Jt_2Hid, Mo2Hid, VarMCA2;
                do
                {
                    iterationCount_M++;
                    // Trial pressures only rise, in steps of 0.1 starting at P1Hid + 0.1: 6.1, 6.2
                    // and so on, up to 16.0 after 100 passes. The loop can stop within tolerance
                    // only if one of these steps brings Mo2Hid close enough to Mo1Hid.
                    TempoM += 0.1;
                    double PE2 = TempoM;
                    Q2Hid = Math.PI * Math.Pow(DEsg / 1000, 2) / 4 * Math.Sqrt(2 * 9.81 * PE2) * 60000;
                    Hf2SISTIPO = TB_SisTipo.Text == "na mangueira e no esguicho" ? 0.1 * Math.Pow((Q2Hid / 60000) / (Math.PI * Math.Pow((DEsg / 1000), 2) / 4), 2) / (2 * 9.8) : 0;
                    Jm_2Hid = TB_SisTipo.Text == "na mangueira e no esguicho" ? 10.643 * Math.Pow((Q2Hid / 60000), 1.85) * Math.Pow(C_mang, -1.85) * Math.Pow((D_mang / 1000), -4.87) * L_mang : 0;
                    Je_2Hid = 10.643 * Math.Pow((Q2Hid / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((D2Hid / 1000), -4.87);
                    Jt_2Hid = SPCI2 * Je_2Hid;
                    //Calcula a pressão real do sistema
                    Mo2Hid = ELEVACAO_PA2 + PE2 + Hf2SISTIPO + Jm_2Hid + Jt_2Hid;
                    //Atualiza P2Hid para a próxima iteração
                    P2Hid = PE2;
                    //Avalia se a vazão/pressão ja está dentro da variação máxima ou se a variável de iteração ultrapassou o limite de tentativas
                    VarMCA2 = Math.Abs(Mo2Hid - Mo1Hid);
                }
                while (VarMCA2 > VarMaxMo && QtdHidCalc >= 2 && iterationCount_M < 100);
                // When hydrant 2 is outside the calculation, all its results, D2Hid included, are
                // zeroed, so the write block shows "-" for them.
                if (QtdHidCalc < 2)
                {
                    Q2Hid = 0; P2Hid = 0; Hf2SISTIPO = 0; Jm_2Hid = 0; Je_2Hid = 0; D2Hid = 0; Jt_2Hid = 0; Mo2Hid = 0; VarMCA2 = 0;
                }
                progressBar.Value = 70;
                // The third search starts from the pressure the second one ended at and compares
                // Mo3Hid with Mo2Hid. If hydrant 2 was zeroed, it starts from 0.
                double TempoE = P2Hid;
                int iterationCount_E = 0;
                double Q3Hid, P3Hid, Hf3SISTIPO, Jm_3Hid, Je_3Hid, Jt_3Hid, Mo3Hid, VarMCA3;
                do
                {
                    iterationCount_E++;
                    TempoE += 0.1;
                    double PE3 = TempoE;
                    Q3Hid = Math.PI * Math.Pow(DEsg / 1000, 2) / 4 * Math.Sqrt(2 * 9.81 * PE3) * 60000;
                    Hf3SISTIPO = TB_SisTipo.Text == "na mangueira e no esguicho" ? 0.1 * Math.Pow((Q3Hid / 60000) / (Math.PI * Math.Pow((DEsg / 1000), 2) / 4), 2) / (2 * 9.8) : 0;
                    Jm_3Hid = TB_SisTipo.Text == "na mangueira e no esguicho" ? 10.643 * Math.Pow((Q3Hid / 60000), 1.85) * Math.Pow(C_mang, -1.85) * Math.Pow((D_mang / 1000), -4.87) * L_mang : 0;
                    Je_3Hid = 10.643 * Math.Pow((Q3Hid / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((D3Hid / 1000), -4.87);
                    Jt_3Hid = SPCI3 * Je_3Hid;
                    //Calcula a pressão real do sistema
                    Mo3Hid = ELEVACAO_PA3 + PE3 + Hf3SISTIPO + Jm_3Hid + Jt_3Hid;
                    //Atualiza P3Hid para a próxima iteração
                    P3Hid = PE3;
                    //Avalia se a vazão/pressão ja está dentro da variação máxima ou se a variável de iteração ultrapassou o limite de tentativas
                    VarMCA3 = Math.Abs(Mo3Hid - Mo2Hid);
                }
                while (VarMCA3 > VarMaxMo && QtdHidCalc >= 3 && iterationCount_E < 100);
                if (QtdHidCalc < 3)
                {
                    Q3Hid = 0; P3Hid = 0; Hf3SISTIPO = 0; Jm_3Hid = 0; Je_3Hid = 0; D3Hid = 0; Jt_3Hid = 0; Mo3Hid = 0; VarMCA3 = 0;
                }
                progressBar.Value = 80;
                // The fourth search continues upward from P3Hid in the same way and compares
                // Mo4Hid with Mo3Hid.
                double TempoQ = P3Hid;
                int iterationCount_Q = 0;
                double Q4Hid, P4Hid, Hf4SISTIPO, Jm_4Hid, Je_4Hid, Jt_4Hid, Mo4Hid, VarMCA4;
                do
                {
                    iterationCount_Q++;
                    TempoQ += 0.1;
                    double PE4 = TempoQ;
                    Q4Hid = Math.PI * Math.Pow(DEsg / 1000, 2) / 4 * Math.Sqrt(2 * 9.81 * PE4) * 60000;
                    Hf4SISTIPO = TB_SisTipo.Text == "na mangueira e no esguicho" ? 0.1 * Math.Pow((Q4Hid / 60000) / (Math.PI * Math.Pow((DEsg / 1000), 2) / 4), 2) / (2 * 9.8) : 0;
                    Jm_4Hid = TB_SisTipo.Text == "na mangueira e no esguicho" ? 10.643 * Math.Pow((Q4Hid / 60000), 1.85) * Math.Pow(C_mang, -1.85) * Math.Pow((D_mang / 1000), -4.87) * L_mang : 0;
                    Je_4Hid = 10.643 * Math.Pow((Q4Hid / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((D4Hid / 1000), -4.87);
                    Jt_4Hid = SPCI4 * Je_4Hid;
                    //Calcula a pressão real do sistema
                    Mo4Hid = ELEVACAO_PA4 + PE4 + Hf4SISTIPO + Jm_4Hid + Jt_4Hid;
                    //Atualiza P4Hid para a próxima iteração
                    P4Hid = PE4;
                    //Avalia se a vazão/pressão ja está dentro da variação máxima ou se a variável de iteração ultrapassou o limite de tentativas
                    VarMCA4 = Math.Abs(Mo4Hid - Mo3Hid);
                }
                while (VarMCA4 > VarMaxMo && QtdHidCalc >= 4 && iterationCount_Q < 100);
                if (QtdHidCalc < 4)
                {
                    Q4Hid = 0; P4Hid = 0; Hf4SISTIPO = 0; Jm_4Hid = 0; Je_4Hid = 0; D4Hid = 0; Jt_4Hid = 0; Mo4Hid = 0; VarMCA4 = 0;
                }
                progressBar.Value = 90;
                //Determinar o Hman da moto-bomba
                double MoBiPa = Math.Max(Math.Max(Math.Max(Mo1Hid, Mo2Hid), Mo3Hid), Mo4Hid);
                // Total flow is the sum of the four hydrant flows; hydrants outside the
                // calculation add 0. The same total is used for both the BiPa and BiRi stretches.
                double Q_BiPa = Q1Hid + Q2Hid + Q3Hid + Q4Hid;
                double Je_BiPa = 10.643 * Math.Pow((Q_BiPa / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((DBiPa / 1000), -4.87);
                double Jt_BiPa = SPCIBiPa * Je_BiPa;
                // BiPa pressure adds the PA-to-BI elevation difference and the BiPa pipe loss to
                // the governing hydrant pressure. For example, 2.0 + 10.94 + 0.5 = 13.44.
                double P_BiPa = ELEVACAO_BIPA + MoBiPa + Jt_BiPa;//Retorna a pressão
                double Je_BiRi = 10.643 * Math.Pow((Q_BiPa / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((DBiRi / 1000), -4.87);
                double Jt_BiRi = SPCIRiBi * Je_BiRi;
                // MoBiRi builds on P_BiPa, adding the BI-to-RI elevation difference and the BiRi
                // loss, so it depends on every value before it.
                double MoBiRi = ELEVACAO_BIRI + P_BiPa + Jt_BiRi;//Retorna a pressão
                // Velocity is flow in m³/s over the pipe area π r², here with π as 3.1416. With
                // 86.4 L/min in a 63 mm pipe: 0.00144 / (0.0315² × 3.1416) ≈ 0.46 m/s.
                double V_1Hid = Q1Hid / 60000 / (Math.Pow(((D1Hid / 1000 / 2)), 2) * 3.1416) * 1;
                double V_2Hid = Q2Hid / 60000 / (Math.Pow(((D2Hid / 1000 / 2)), 2) * 3.1416) * 1;
                if (QtdHidCalc < 2) V_2Hid = 0;
                double V_3Hid = Q3Hid / 60000 / (Math.Pow(((D3Hid / 1000 / 2)), 2) * 3.1416) * 1;
                if (QtdHidCalc < 3) V_3Hid = 0;
                double V_4Hid = Q4Hid / 60000 / (Math.Pow(((D4Hid / 1000 / 2)), 2) * 3.1416) * 1;
                if (QtdHidCalc < 4) V_4Hid = 0;
                double V_BiPa = Q_BiPa / 60000 / (Math.Pow(((DBiPa / 1000 / 2)), 2) * 3.1416) * 1;
                double V_BiRi = Q_BiPa / 60000 / (Math.Pow(((DBiRi / 1000 / 2)), 2) * 3.1416) * 1;
                // Unlike Je_BiPa and Je_BiRi, this term uses 1.5 times the total flow and
                // multiplies by SPC_BiRi, the BiRi pipe length alone without its equipment and
                // fitting losses. That makes it a total loss rather than a loss per metre.
                double Je_AltBiRi = 10.643 * Math.Pow((1.5 * (Q_BiPa) / 60000), 1.85) * Math.Pow(ctubo, -1.85) * Math.Pow((DBiRi / 1000), -4.87) * SPC_BiRi;
                // Subtracts that loss, the BI-to-RI elevation difference and a fixed 0.5 from a
                // fixed 10.09.
                double NPSH = 10.09 - Je_AltBiRi - ELEVACAO_BIRI - 0.5;
                //Sugerir uma motobomba
                double psugerida = Math.Max(P_BiPa, MoBiRi);
                // psugerida goes to the Hman parameter and this value to Pot. With psugerida 20
                // and a total flow of 345.6 L/min: 1000 × 20 × 0.00576 / 45 ≈ 2.56.
                double Hmansugerida = 1000 * psugerida * (Q_BiPa / 60000) / 45;
                progressBar.Value = 100;
                // Every result is written in one transaction. Any exception, such as a P_ field
                // that is null because the memorial lacks that parameter, is shown and rolls back
                // all writes. SalvarDadosPreenchidos and the final message run whether the
                // transaction committed or rolled back.
                using (Transaction t_param = new Transaction(_Metodos.RevitDB_Document, "parameter"))
                {
                    try
                    {
                        t_param.Start();
                        // Descriptive fields are written as typed; they passed only the
                        // placeholder check.
                        P_End.Set(TB_End.Text);
                        P_Ocu.Set(TB_Ocu.Text);
                        P_Ris.Set(TB_Ris.Text);
                        P_RespUso.Set(TB_RespUso.Text);
                        P_RespTec.Set(TB_RespTec.Text);
                        P_CREA.Set(TB_CREA.Text);
                        P_Norma.Set(TB_Norma.Text);
                        P_DMang.Set(TB_DMang.Text);
                        P_CMang.Set(TB_CMang.Text);
                        P_LMang.Set(TB_LMang.Text);
                        P_CTubo.Set(TB_CTubo.Text);
                        P_MatTubo.Set(TB_MatTubo.Text);
                        P_TipoEsg.Set(TB_TipoEsg.Text);
                        P_DEsg.Set(TB_DEsg.Text);
                        P_RiVol.Set(TB_RiVol.Text);
                        P_RiPos.Set(TB_RiPos.Text);
                        // QtdHid receives the number of instances tagged above, not QtdHidCalc.
                        P_QtdHid.Set(count.ToString());
                        // The parameter names do not follow the local names: JtTotal gets
                        // Je_AltBiRi, Hman gets psugerida and Pot gets Hmansugerida. Numbers are
                        // formatted with the .NET format string in TB_FormatoUnidades, so "0.00"
                        // turns 86.41 into "86.41", and an exact 0 is written as "-".
                        P_JtTotal.Set(Je_AltBiRi == 0 ? "-" : Je_AltBiRi.ToString(TB_FormatoUnidades.Text));
                        P_NPSH.Set(NPSH == 0 ? "-" : NPSH.ToString(TB_FormatoUnidades.Text));
                        P_Hman.Set(psugerida == 0 ? "-" : psugerida.ToString(TB_FormatoUnidades.Text));
                        P_QTotal.Set(Q_BiPa == 0 ? "-" : Q_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_Pot.Set(Hmansugerida == 0 ? "-" : Hmansugerida.ToString(TB_FormatoUnidades.Text));
                        // Each tag is the current Mark text plus "-" and _Metodos.Global.PA. If no
                        // equipment matched a hydrant, P_Tag1Hid is still the memorial's own "T
                        // 1HID" parameter, and its text is used instead. Hydrants outside
                        // QtdHidCalc get "-".
                        P_T1Hid.Set(P_Tag1Hid.AsString() + "-" + _Metodos.Global.PA);
                        P_T2Hid.Set(QtdHidCalc >= 2 ? P_Tag2Hid.AsString() + "-" + _Metodos.Global.PA : "-");
                        P_T3Hid.Set(QtdHidCalc >= 3 ? P_Tag3Hid.AsString() + "-" + _Metodos.Global.PA : "-");
                        P_T4Hid.Set(QtdHidCalc >= 4 ? P_Tag4Hid.AsString() + "-" + _Metodos.Global.PA : "-");
                        P_TBiPa.Set(_Metodos.Global.BiPa);
                        P_TBiRi.Set(_Metodos.Global.BiRi);
                        // Any value that is exactly 0 is written as "-", so a hydrant at the same
                        // elevation as PA also shows "-".
                        P_El1Hid.Set(ELEVACAO_PA1 == 0 ? "-" : ELEVACAO_PA1.ToString(TB_FormatoUnidades.Text));
                        P_El2Hid.Set(ELEVACAO_PA2 == 0 ? "-" : ELEVACAO_PA2.ToString(TB_FormatoUnidades.Text));
                        P_El3Hid.Set(ELEVACAO_PA3 == 0 ? "-" : ELEVACAO_PA3.ToString(TB_FormatoUnidades.Text));
                        P_El4Hid.Set(ELEVACAO_PA4 == 0 ? "-" : ELEVACAO_PA4.ToString(TB_FormatoUnidades.Text));
                        P_ElBiPa.Set(ELEVACAO_BIPA == 0 ? "-" : ELEVACAO_BIPA.ToString(TB_FormatoUnidades.Text));
                        P_ElBiRi.Set(ELEVACAO_BIRI == 0 ? "-" : ELEVACAO_BIRI.ToString(TB_FormatoUnidades.Text));
                        P_Q1Hid.Set(Q1Hid == 0 ? "-" : Q1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Q2Hid.Set(Q2Hid == 0 ? "-" : Q2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Q3Hid.Set(Q3Hid == 0 ? "-" : Q3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Q4Hid.Set(Q4Hid == 0 ? "-" : Q4Hid.ToString(TB_FormatoUnidades.Text));
                        // BiPa and BiRi share the total flow, and their pressure parameters both
                        // receive P_BiPa.
                        P_QBiPa.Set(Q_BiPa == 0 ? "-" : Q_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_QBiRi.Set(Q_BiPa == 0 ? "-" : Q_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_P1Hid.Set(P1Hid == 0 ? "-" : P1Hid.ToString(TB_FormatoUnidades.Text));
                        P_P2Hid.Set(P2Hid == 0 ? "-" : P2Hid.ToString(TB_FormatoUnidades.Text));
                        P_P3Hid.Set(P3Hid == 0 ? "-" : P3Hid.ToString(TB_FormatoUnidades.Text));
                        P_P4Hid.Set(P4Hid == 0 ? "-" : P4Hid.ToString(TB_FormatoUnidades.Text));
                        P_PBiPa.Set(P_BiPa == 0 ? "-" : P_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_PBiRi.Set(P_BiPa == 0 ? "-" : P_BiPa.ToString(TB_FormatoUnidades.Text));
                        // The Je parameters receive the nozzle terms Hf, the Jm parameters the
                        // hose losses, the Ju parameters the per-metre pipe losses Je, and the Jt
                        // parameters the total pipe losses.
                        P_Je1Hid.Set(Hf1SISTIPO == 0 ? "-" : Hf1SISTIPO.ToString(TB_FormatoUnidades.Text));
                        P_Je2Hid.Set(Hf2SISTIPO == 0 ? "-" : Hf2SISTIPO.ToString(TB_FormatoUnidades.Text));
                        P_Je3Hid.Set(Hf3SISTIPO == 0 ? "-" : Hf3SISTIPO.ToString(TB_FormatoUnidades.Text));
                        P_Je4Hid.Set(Hf4SISTIPO == 0 ? "-" : Hf4SISTIPO.ToString(TB_FormatoUnidades.Text));
                        P_Jm1Hid.Set(Jm_1Hid == 0 ? "-" : Jm_1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Jm2Hid.Set(Jm_2Hid == 0 ? "-" : Jm_2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Jm3Hid.Set(Jm_3Hid == 0 ? "-" : Jm_3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Jm4Hid.Set(Jm_4Hid == 0 ? "-" : Jm_4Hid.ToString(TB_FormatoUnidades.Text));
                        // D1Hid, DBiPa and DBiRi are written as typed. D2Hid to D4Hid come from
                        // the numeric fields without the format string, and they show "-" when
                        // they were zeroed for hydrants outside the calculation.
                        P_D1Hid.Set(TB_D1Hid.Text);
                        P_D2Hid.Set(D2Hid == 0 ? "-" : D2Hid.ToString());
                        P_D3Hid.Set(D3Hid == 0 ? "-" : D3Hid.ToString());
                        P_D4Hid.Set(D4Hid == 0 ? "-" : D4Hid.ToString());
                        P_DBiPa.Set(TB_DBiPa.Text);
                        P_DBiRi.Set(TB_DBiRi.Text);
                        P_Lr1Hid.Set(SPC_1Hid == 0 ? "-" : SPC_1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Lr2Hid.Set(SPC_2Hid == 0 ? "-" : SPC_2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Lr3Hid.Set(SPC_3Hid == 0 ? "-" : SPC_3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Lr4Hid.Set(SPC_4Hid == 0 ? "-" : SPC_4Hid.ToString(TB_FormatoUnidades.Text));
                        P_LrBiPa.Set(SPC_BiPa == 0 ? "-" : SPC_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_LrBiRi.Set(SPC_BiRi == 0 ? "-" : SPC_BiRi.ToString(TB_FormatoUnidades.Text));
                        // Lr receives the pipe length, Lv the sum of both loss totals for that
                        // index, and Lt the total length SPCI that was used in the pipe losses.
                        P_Lv1Hid.Set(PdC_1Hid_OPA + PdC_1Hid_OPF == 0 ? "-" : (PdC_1Hid_OPA + PdC_1Hid_OPF).ToString(TB_FormatoUnidades.Text));
                        P_Lv2Hid.Set(PdC_2Hid_OPA + PdC_2Hid_OPF == 0 ? "-" : (PdC_2Hid_OPA + PdC_2Hid_OPF).ToString(TB_FormatoUnidades.Text));
                        P_Lv3Hid.Set(PdC_3Hid_OPA + PdC_3Hid_OPF == 0 ? "-" : (PdC_3Hid_OPA + PdC_3Hid_OPF).ToString(TB_FormatoUnidades.Text));
                        P_Lv4Hid.Set(PdC_4Hid_OPA + PdC_4Hid_OPF == 0 ? "-" : (PdC_4Hid_OPA + PdC_4Hid_OPF).ToString(TB_FormatoUnidades.Text));
                        P_LvBiPa.Set(PdC_BiPa_OPA + PdC_BiPa_OPF == 0 ? "-" : (PdC_BiPa_OPA + PdC_BiPa_OPF).ToString(TB_FormatoUnidades.Text));
                        P_LvBiRi.Set(PdC_BiRi_OPA + PdC_BiRi_OPF == 0 ? "-" : (PdC_BiRi_OPA + PdC_BiRi_OPF).ToString(TB_FormatoUnidades.Text));

                        P_Lt1Hid.Set(SPCI1 == 0 ? "-" : SPCI1.ToString(TB_FormatoUnidades.Text));
                        P_Lt2Hid.Set(SPCI2 == 0 ? "-" : SPCI2.ToString(TB_FormatoUnidades.Text));
                        P_Lt3Hid.Set(SPCI3 == 0 ? "-" : SPCI3.ToString(TB_FormatoUnidades.Text));
                        P_Lt4Hid.Set(SPCI4 == 0 ? "-" : SPCI4.ToString(TB_FormatoUnidades.Text));
                        P_LtBiPa.Set(SPCIBiPa == 0 ? "-" : SPCIBiPa.ToString(TB_FormatoUnidades.Text));
                        P_LtBiRi.Set(SPCIRiBi == 0 ? "-" : SPCIRiBi.ToString(TB_FormatoUnidades.Text));
                        P_Ju1Hid.Set(Je_1Hid == 0 ? "-" : Je_1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Ju2Hid.Set(Je_2Hid == 0 ? "-" : Je_2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Ju3Hid.Set(Je_3Hid == 0 ? "-" : Je_3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Ju4Hid.Set(Je_4Hid == 0 ? "-" : Je_4Hid.ToString(TB_FormatoUnidades.Text));
                        P_JuBiPa.Set(Je_BiPa == 0 ? "-" : Je_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_JuBiRi.Set(Je_BiRi == 0 ? "-" : Je_BiRi.ToString(TB_FormatoUnidades.Text));
                        P_Jt1Hid.Set(Jt_1Hid == 0 ? "-" : Jt_1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Jt2Hid.Set(Jt_2Hid == 0 ? "-" : Jt_2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Jt3Hid.Set(Jt_3Hid == 0 ? "-" : Jt_3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Jt4Hid.Set(Jt_4Hid == 0 ? "-" : Jt_4Hid.ToString(TB_FormatoUnidades.Text));
                        P_JtBiPa.Set(Jt_BiPa == 0 ? "-" : Jt_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_JtBiRi.Set(Jt_BiRi == 0 ? "-" : Jt_BiRi.ToString(TB_FormatoUnidades.Text));
                        // The test is on the flow, not on the velocity itself, so a hydrant with
                        // no flow shows "-" for its velocity.
                        P_Ve1Hid.Set(Q1Hid == 0 ? "-" : V_1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Ve2Hid.Set(Q2Hid == 0 ? "-" : V_2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Ve3Hid.Set(Q3Hid == 0 ? "-" : V_3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Ve4Hid.Set(Q4Hid == 0 ? "-" : V_4Hid.ToString(TB_FormatoUnidades.Text));
                        P_VeBiPa.Set(Q_BiPa == 0 ? "-" : V_BiPa.ToString(TB_FormatoUnidades.Text));
                        P_VeBiRi.Set(Q_BiPa == 0 ? "-" : V_BiRi.ToString(TB_FormatoUnidades.Text));
                        P_Mo1Hid.Set(Mo1Hid == 0 ? "-" : Mo1Hid.ToString(TB_FormatoUnidades.Text));
                        P_Mo2Hid.Set(Mo2Hid == 0 ? "-" : Mo2Hid.ToString(TB_FormatoUnidades.Text));
                        P_Mo3Hid.Set(Mo3Hid == 0 ? "-" : Mo3Hid.ToString(TB_FormatoUnidades.Text));
                        P_Mo4Hid.Set(Mo4Hid == 0 ? "-" : Mo4Hid.ToString(TB_FormatoUnidades.Text));
                        P_MoBiPa.Set(MoBiPa == 0 ? "-" : MoBiPa.ToString(TB_FormatoUnidades.Text));
                        P_MoBiRi.Set(MoBiRi == 0 ? "-" : MoBiRi.ToString(TB_FormatoUnidades.Text));
                        // The numbering is shifted by one: VarMCA1 receives the hydrant 2
                        // difference, VarMCA2 the hydrant 3 difference and VarMCA3 the hydrant 4
                        // difference.
                        P_VarMCA1.Set(VarMCA2 == 0 ? "-" : VarMCA2.ToString(TB_FormatoUnidades.Text));
                        P_VarMCA2.Set(VarMCA3 == 0 ? "-" : VarMCA3.ToString(TB_FormatoUnidades.Text));
                        P_VarMCA3.Set(VarMCA4 == 0 ? "-" : VarMCA4.ToString(TB_FormatoUnidades.Text));
                        t_param.Commit();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error SetParameter: " + ex.Message);
                        t_param.RollBack();
                    }
                }
                // The form is saved after every calculation that passed validation, so reopening
                // the page restores these inputs.
                SalvarDadosPreenchidos();
                LblMensagem.Content = "Cálculo realizado!";
            }
        }
        /// <summary>
        /// Stores the form in _Metodos.Global only; the model is not changed.
        /// </summary>
        private void B_Salvar_Click(object sender, RoutedEventArgs e)
        {
            SalvarDadosPreenchidos();
            LblMensagem.Content = "Itens salvos!";
        }
        /// <summary>
        /// Binds the memorial parameters first because LimparParametros works on the P_ fields. If
        /// no instance matches TB_NomeMemorial, the fields keep what an earlier load left in them.
        /// </summary>
        private void btn_Limpar_Click(object sender, RoutedEventArgs e)
        {
            CarregarParametros();
            LimparParametros();
        }
        /// <summary>
        /// Fills every box checked by btn_Calcular_Click with fixed values that pass validation,
        /// leaving the name, parameter-name, tolerance and format boxes as they are. With these
        /// values the first hydrant's flow is π × 0.013² / 4 × √(2 × 9.81 × 6) × 60000 ≈ 86.4.
        /// </summary>
        private void btn_Carregar_Click(object sender, RoutedEventArgs e)
        {
            TB_End.Text = "End";
            TB_Ocu.Text = "Ocu";
            TB_Ris.Text = "Ris";
            TB_RespUso.Text = "RespUso";
            TB_RespTec.Text = "RespTec";
            TB_CREA.Text = "xyz123";
            TB_SisTipo.Text = "na mangueira e no esguicho";
            TB_Norma.Text = "Norma";
            TB_D1Hid.Text = "63";
            TB_D2Hid.Text = "63";
            TB_D3Hid.Text = "63";
            TB_D4Hid.Text = "63";
            TB_DBiPa.Text = "63";
            TB_DBiRi.Text = "63";
            TB_DDT.Text = "63";
            TB_MatTubo.Text = "Mat";
            TB_CTubo.Text = "120";
            TB_DMang.Text = "40";
            TB_CMang.Text = "140";
            TB_LMang.Text = "30";
            TB_DEsg.Text = "13";
            TB_TipoEsg.Text = "TipEsg";
            TB_P1Hid.Text = "6";
            TB_RiVol.Text = "12";
            TB_RiPos.Text = "RiPos";
            TB_QtdHid.Text = "4";
            TB_Tag.Text = "Hid";
            LblMensagem.Content = "Dados carregados!";
        }
        /// <summary>
        /// Shows the ids collected in idsInstancias during the last calculation, joined with ", ";
        /// an empty list shows the prefix with nothing after it.
        /// </summary>
        private void btn_ErrdoId_Click(object sender, RoutedEventArgs e)
        {
            if (idsInstancias != null)
            {
                string message = string.Join(", ", idsInstancias);
                LblMensagem.Content = "Os IDs das instâncias são: " + message;
            }
            else
            {
                LblMensagem.Content = "Sem dados!";
            }
        }
        private void B_Voltar_Click(object sender, RoutedEventArgs e)
        {
            //Salva os dados preenchidos/ alterados no formulário para a próxima vez que o usuário abrir a aba ser carregado
            SalvarDadosPreenchidos();
            //redefine que a página atual para feita de forma transitiva, no caso para a página com o botões de Log
            _Metodos.Crud = "Retorno";
            //Abre a página com os botões de Login
            this.NavigationService.Navigate(_Metodos.AbrirPagina(new Classificador()));
        }
    }
}
