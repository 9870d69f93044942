Shader "Custom/Character Alpha"
