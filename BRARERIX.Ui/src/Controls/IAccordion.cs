/*
 * Interfaces linking accordion pages to their owner, which can repaint and relayout.
 */
namespace BRARERIX.Ui.Controls
{
    public interface IAccordionControl
    {
        void Invalidate();
        void UpdateLayout();
    }

    public interface IAccordionPage
    {
        IAccordionControl Owner { get; set; }
        bool IsExpanded { get; }
    }
}
