using UnityEngine;

public class SmoothTurnsSwitcher
{
		public Waypoint2 currentWP;
		private Waypoint2 previousFrameWP;
		public Transform charTransform;
		private float prevAngle = 0;
		private int smoothTurnsErrorsCounter = 0;
		public int smoothTurnsErrorsMaxCount = 0;
		
		// ------------------------------------------------
		public bool smoothTurnsAreOn()
		{
			float angle = Vector3.Angle (charTransform.forward, currentWP.transform.position - charTransform.position);
			
			// если текущая точка не равна предыдущей, сбрасываем ошибки, фиксируем текущий угол
			if ( (previousFrameWP == null) || (previousFrameWP != currentWP) )
			{
				smoothTurnsErrorsCounter = 0;
				prevAngle = angle * 2;
				previousFrameWP = currentWP;
			}
			else
			{
				// если же текущий угол не уменьшается, накапливаем ошибку (а также учитываем немного разницу в 
				// угле, чтобы как только в плавном повороте появлялась хоть какая - то величина, этому ставилась
				// ошибка (для того чтобы в самом начале пути ошибка не ставилась))
				if ( (prevAngle > 0.5f) && ( (prevAngle - 0.02f * prevAngle) < angle ) )
				{
					smoothTurnsErrorsCounter++;
				}
				prevAngle = angle;
			}
			// если уже есть маскимальное количество ошибок, больше не делаем плавных поворотов
			if (smoothTurnsErrorsCounter >= smoothTurnsErrorsMaxCount)
			{
				return false;
			}else
			{
				return true;
			}
		}
}
