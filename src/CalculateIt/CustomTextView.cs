/*
 * Draws text over a filled background and an outline border, both with corners rounded by Radius.
 * OnDraw fills the background first, lets the base TextView draw the text on top of it, then
 * strokes the border last so the outline covers both. Every constructor starts the view with
 * transparent colors, square corners and a border width of 1.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Util;
using Android.Views;

namespace CalculateIt
{
	class CustomTextView : TextView
	{
		public CustomTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
	   	{
			Radius = 0;
			BorderColor = Color.Transparent;
			BackColor = Color.Transparent;
			BorderWidth = 1;
	   	}
	   
		public CustomTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Radius = 0;
			BorderColor = Color.Transparent;
			BackColor = Color.Transparent;
			BorderWidth = 1;
		}
	
		public CustomTextView(Context context) : base(context)
		{
			Radius = 0;
			BorderColor = Color.Transparent;
			BackColor = Color.Transparent;
			BorderWidth = 1;
		}
		
		public float Radius{get;set;}
		public Color BorderColor{get;set;}
		public float BorderWidth{get;set;}
		public Color BackColor{get;set;}
		
		protected override void OnDraw(Canvas canvas)
		{
			RectF r = new RectF();
			Rect rTxt = new Rect();
			// Both shapes use the locally visible rectangle, so only the on-screen part of the
			// view is painted; with Radius 0 they have square corners.
			GetLocalVisibleRect(rTxt);
			
			r.Set(rTxt);
			
			Paint paint = new Paint();
			paint.SetStyle(Paint.Style.Fill);
			paint.Color = BackColor;
			paint.StrokeWidth = BorderWidth;
			canvas.DrawRoundRect(r, Radius, Radius, paint);
			
			base.OnDraw(canvas);
			
			paint = new Paint();
			paint.SetStyle(Paint.Style.Stroke);
			paint.Color = BorderColor;
			paint.StrokeWidth = BorderWidth;
			canvas.DrawRoundRect(r, Radius, Radius, paint);
	   }
	}
}
