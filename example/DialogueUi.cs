/*
 * Builds the dialogue interface in code and writes it into the fields of the dialogue and
 * cinematics managers. BuildDialogue looks up both manager objects by name in Managers and gives
 * the dialogue object an AudioSource and a DialoguePanelController. It then moves four Journal
 * entries under the speech panel and fills the controller's fields with new texts and buttons. The
 * cutscene text and three cutscene choices go under the cinematics canvas. Choice returns a button
 * and hands back its TMP label through an out parameter, so one call fills both fields.
 */
using UnityEngine;
using UnityEngine.UI;
using static Delusion.Example.Ui;
using Tmp = TMPro.TextMeshProUGUI;

namespace Delusion.Example
{
    // The boot scene's dialogue UI: speech text, name plate, choices and buttons, the cutscene text and the voice.
    public partial class GameHost
    {
        void BuildDialogue()
        {
            // Find returns null when no object has that name, and GetComponent on null then
            // throws, so Managers must already hold both named objects before this runs.
            DelusionDialogueNEW dlg = Managers.Find(g => g.name == nameof(DelusionDialogueNEW)).GetComponent<DelusionDialogueNEW>();
            DelusionCinematics cine = Managers.Find(g => g.name == nameof(DelusionCinematics)).GetComponent<DelusionCinematics>();
            dlg.audioSource = dlg.gameObject.AddComponent<AudioSource>();
            var panel = dlg.gameObject.AddComponent<DialoguePanelController>();
            dlg.DialogueControllerPanel = panel;
            Transform speech = Journal["speechPanel"];
            // With worldPositionStays false these keep their local layout and become children of
            // the speech panel, so switching MainPanel off also hides them.
            foreach (string name in new[] { "dialogueText", "dialogueChoices", "choiceArrows", "dialogueOptions" })
                Journal[name].SetParent(speech, false);
            panel.MainPanel = speech.gameObject;
            panel.SpeechActionsPanel = Journal["dialogueOptions"].gameObject;
            panel.ChoiceArrowsPanel = Journal["choiceArrows"].gameObject;
            panel.CharacterNamePanel = Go("CharacterName", speech);
            panel.CharacterName_Txt = Add<Tmp>("Text", panel.CharacterNamePanel.transform);
            panel.DialogueText = Add<Tmp>("DialogueText", Journal["dialogueText"]);
            Transform choices = Journal["dialogueChoices"];
            panel.DialogueChoice1_Btn = Choice("Choice1", choices, out panel.DialogueChoice1_Txt);
            panel.DialogueChoice2_Btn = Choice("Choice2", choices, out panel.DialogueChoice2_Txt);
            panel.DialogueChoice3_Btn = Choice("Choice3", choices, out panel.DialogueChoice3_Txt);
            // With a null onClick the Button helper adds no listener, so a click runs only
            // listeners the game adds itself.
            panel.DialogueChoiceUp_Btn = Button("ChoiceUp", Journal["choiceArrows"], null);
            panel.DialogueChoiceDn_Btn = Button("ChoiceDown", Journal["choiceArrows"], null);
            panel.SpeechBack_Btn = Button("SpeechBack", Journal["dialogueOptions"], null);
            panel.SpeechExit_Btn = Button("SpeechExit", Journal["dialogueOptions"], null);
            panel.SpeechTrade_Btn = Button("SpeechTrade", Journal["dialogueOptions"], null);

            // dialogueCutscenesCanvas must already be set on the cinematics component, or this
            // line throws.
            Transform cinema = cine.dialogueCutscenesCanvas.transform;
            panel.DialogueCinematicText = Add<Tmp>("CinematicText", cinema);
            panel.DialogueChoicesPanel = Go("CinematicChoices", cinema);
            Transform cc = panel.DialogueChoicesPanel.transform;
            panel.DialogueChoice1_Btn_Cinema = Choice("CinemaChoice1", cc, out panel.DialogueChoice1_Txt_Cinema);
            panel.DialogueChoice2_Btn_Cinema = Choice("CinemaChoice2", cc, out panel.DialogueChoice2_Txt_Cinema);
            panel.DialogueChoice3_Btn_Cinema = Choice("CinemaChoice3", cc, out panel.DialogueChoice3_Txt_Cinema);
        }

        /// <summary>
        /// Unlike Ui.Button, this adds no Text label; its only label is a TMP child named "Text".
        /// </summary>
        static Button Choice(string name, Transform parent, out Tmp text)
        {
            var b = Add<Button>(name, parent);
            text = Add<Tmp>("Text", b.transform);
            return b;
        }
    }
}
