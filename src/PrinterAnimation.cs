/*
 * Animator state callbacks that tell the InfoPrinter on the animator's parent when paper has been
 * printed (on entering an infoPrinted state) or disposed of (on leaving a printDisposed state).
 */
using UnityEngine;

public class PrinterAnimation : StateMachineBehaviour {

    InfoPrinter infoPrinter;
    public enum PrinterAnimType
    {
        infoPrinted,
        printDisposed
    }
    public PrinterAnimType animType;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animType == PrinterAnimType.infoPrinted)
        {
            // The lookup is redone on every call and expects the Animator to sit on a direct child
            // of the InfoPrinter.
            infoPrinter = animator.gameObject.transform.parent.GetComponent<InfoPrinter>();
            infoPrinter.PaperPrinted();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animType == PrinterAnimType.printDisposed)
        {
            infoPrinter = animator.gameObject.transform.parent.GetComponent<InfoPrinter>();

            infoPrinter.PaperDisposed();
        }
    }
}
