using UnityEngine;

namespace Script.CreatureEditor
{
    /// <summary>
    /// Base for the editor's input states. The controller calls Update on the current action once
    /// per frame, unless control is blocked.
    /// </summary>
    public class EditorAction
    {
        protected EditorController editor;
        protected string[] parents;//Jeżeli dana część nie posiada rodzica nie będzie wymagana, jeżeli dana część będzie mogła podczepić się pod dowolne ciało ta zmienna będzie pusta

        public EditorAction(EditorController editorController)
        {
            this.editor = editorController; //Przypisanie kontrolera
        }

        public virtual void End()
        {
            //Kod do nadpisania
        }

        public virtual void Update()
        {
            //Kod do nadpisania
        }

        protected bool HalfOfTheScreen()
        {
            // Integer division, so on an odd width the middle column counts as left. Only the
            // right half is the drop zone.
            return Input.mousePosition.x > Screen.width / 2; //Sprawdzenie czy prawa połowa ekranu
        }

        protected Transform WskazanyObiekt()
        {
            // A one-unit ray straight down from the cursor, in 2D physics. Returns null when
            // nothing is hit, and callers check for that.
            return Physics2D.Raycast(WskazanyPunkt(), Vector2.down, 1f).transform;
        }

        protected Vector3 WskazanyPunkt()
        {
            var v3 = Input.mousePosition; //Wskazany punkt przez gracza na ekranie
            // Gives ScreenToWorldPoint a nonzero depth so it can map the screen point to the 2D
            // plane. z is reset to 0 after.
            v3.z = -10f;
            v3 = Camera.main.ScreenToWorldPoint(v3); //Przeliczenie punktu na ekranie na punkt w przestrzeni świata
            return new Vector3(v3.x, v3.y, 0);
        }

        protected RaycastHit WskazaneMiejsce(
            Vector2 punkt) //Sprawdza w którym punkcie ciała przecina się pozioma linia o wysokości punkt
        {
            // The ray starts at x = 0 and goes right, so it finds the first 3D collider crossing
            // that height. The distance is 0 when nothing is hit.
            punkt.x = 0;
            Physics.Raycast(punkt, Vector2.right, out var hit, 100);
            return hit;
        }

        protected void Obrot(Transform obiekt, Vector3 punkt) //Ustawia obrót obiektu tak aby był skierowany przodem do punktu
        {
            var direction = punkt - obiekt.position; //Kierunek skierowany obiektu w stronę punktu
            // Skips a zero vector, where Atan2 gives no usable direction.
            if (direction != Vector3.zero) //Jeżeli punkt jest inny niż obecna pozycja obiektu
            {
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg; //Obliczenie kąta obrotu
                obiekt.rotation = Quaternion.AngleAxis(angle, Vector3.forward); //Obrócenie obiektu
            }
        }
    }
}
