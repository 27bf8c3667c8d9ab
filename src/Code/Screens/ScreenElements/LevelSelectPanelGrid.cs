/*
 * Builds a paged level grid inside a carousel, wires optional prev/next and pagination controls,
 * and sizes the space between pages from the panel width. init rebuilds all pages, so its order
 * matters: clear the pages, fill the grids, hide the templates, then refresh.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

#pragma warning disable 649

namespace Assets.Code.Screens.ScreenElements {
  public class LevelSelectPanelGrid : LevelSelectPanelBase, IWorldBoundedScreenElement {

    [SerializeField] private GameObject grid;
    [SerializeField] private LevelButton button;

    [SerializeField, Group("Optional")]
    private GameObject prevPage;
    [SerializeField, Group("Optional")]
    private GameObject nextPage;
    [SerializeField, Group("Optional")]
    private Assets.modules.legacy_block_bar.BlockBar pagination;

    [SerializeField] private Carousel carousel;
    [SerializeField] private int levelsPerScreen = 12;
    [SerializeField] private int carouselOffset, carouselMinDistance;
    int totalPages => carousel.elementsCount;

    public void init(Models.WorldModel world) {
      base.init(world);
      // Starting at zero makes the first button open a new grid page.
      var slotsLeftOnPage = 0;
      GameObject currentGrid = null;
      // Old pages are destroyed and the list is cleared before rebuilding, so calling init again
      // does not stack pages.
      carousel.editElements(ls => {
        foreach (var o in ls) Destroy(o.gameObject);
        ls.Clear();

        // currentGrid is read each time this is called, so each button is parented to the newest
        // page.
        LevelButton instantiateLevelButton() => Object.Instantiate(button, currentGrid?.transform);

        // Opens a new grid copy once the current page is full, then adds a configured button that
        // forwards its clicks to the shared click subject.
        void addLevelButton(Models.LevelId lvl) {
          if (slotsLeftOnPage == 0) {
            currentGrid = Object.Instantiate(grid);
            ls.Add(new CarouselGameObject(currentGrid));
            slotsLeftOnPage = levelsPerScreen;
          }

          var newButton = instantiateLevelButton();
          newButton.setWorld(world, lvl);
          buttons.Add(newButton);
          newButton.gameObject.SetActive(true);
          newButton.onClick.subscribe(newButton.gameObject, _levelButtonClick.push);
          slotsLeftOnPage--;
        }

        var worldLastLevel = Models.WorldsModel.instance[world.id].lastLevel;
        // Adds levels 0 to lastLevel inclusive, then a world-end button. With lastLevel 23 and 12
        // per screen, that makes 25 buttons on pages of 12, 12 and 1, plus 3 filler pages, so 6
        // pages in all.
        foreach (var i in 0.until(worldLastLevel.value + 1)) addLevelButton(new Models.LevelId(i));
        addLevelButton(Models.LevelId.worldEnd);
        const int worldEndScreens = 3;
        foreach (var i in 0.until(worldEndScreens)) {
          var filler = new GameObject("Filler");
          ls.Add(new CarouselGameObject(filler));
        }
      }, false);

      // The templates are hidden only after cloning, so the grid copies keep the active state they
      // were cloned with, and each button copy is turned on one by one.
      button.gameObject.SetActive(false);
      grid.gameObject.SetActive(false);

      refresh();

      if (prevPage)
        prevPage.uiClick().subscribe(gameObject, _ => carousel.prevPage());
      if (nextPage)
        nextPage.uiClick().subscribe(gameObject, _ => carousel.nextPage());
      if (pagination) {
        // Pagination numbers start at 1 and carousel pages at 0, so number 1 goes to page 0.
        pagination.click.subscribe(gameObject, number => carousel.setPageAnimated(number-1));
        // The page count includes the three filler pages.
        pagination.maxActions = (uint) totalPages;
        carousel.page.subscribe(gameObject, index => pagination.activeActions = (float) (index+1));
      }
    }

    protected override void OnRectTransformDimensionsChange() {
      var rt = (RectTransform) transform;
      // Both spacings use half the panel width plus the offset, but never less than the minimum.
      // With width 800, offset 50 and minimum 300, that gives 450.
      carousel.SpaceBetweenSelectedAndAdjacentPages = carousel.SpaceBetweenOtherPages =
        Mathf.Max(carouselMinDistance, rt.rect.width / 2 + carouselOffset);
    }
  }
}
